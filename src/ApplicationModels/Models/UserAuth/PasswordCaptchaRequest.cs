/*
 * Password captcha request carrying the corporation id, the phone with its phone_zone, and an
 * email, each a string.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.UserAuth
{
    public class PasswordCaptchaRequest
    {
        [JsonProperty(PropertyName = "corp_id")]
        public string corpId { get; set; }
        public string phone { get; set; }
        [JsonProperty(PropertyName = "phone_zone")]
        public string phoneZone { get; set; }
        public string email { get; set; }
    }
}
