/*
 * Response with a single url string field.
 */
namespace ApplicationModels.Models.User
{
    public class EmailCaptchaResponse
    {
        public string url { get; set; }
    }
}
