/*
 * Registration result holding a single email string.
 */
namespace ApplicationModels.Models.UserAuth
{
    public class EmailRegisterResponse
    {
        public string email { get; set; }
    }
}
