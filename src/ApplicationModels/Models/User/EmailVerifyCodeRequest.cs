/*
 * Request pairing an email address with a captcha value.
 */
namespace ApplicationModels.Models.User
{
    public class EmailVerifyCodeRequest
    {
        public string email { get; set; }
        public string captcha { get; set; }
    }
}
