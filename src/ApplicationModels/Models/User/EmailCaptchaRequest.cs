/*
 * Request carrying only the email address for an email captcha.
 */
namespace ApplicationModels.Models.User
{
    public class EmailCaptchaRequest
    {
        public string email { get; set; }
    }
}
