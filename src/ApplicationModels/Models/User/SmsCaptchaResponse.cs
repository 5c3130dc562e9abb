/*
 * Response with a single url string field.
 */
namespace ApplicationModels.Models.User
{
    public class SmsCaptchaResponse
    {
        public string url { get; set; }
    }
}
