/*
 * Request body carrying a single password field.
 */
namespace ApplicationModels.Models.ThirdParty
{
    public class InitPwdRequest
    {
        public string password { get; set; }
    }
}
