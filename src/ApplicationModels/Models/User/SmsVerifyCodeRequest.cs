/*
 * Request sending a phone number, its phone_zone and the captcha value entered for it.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.User
{
    public class SmsVerifyCodeRequest
    {
        public string phone { get; set; }
        [JsonProperty(PropertyName = "phone_zone")]
        public string phoneZone { get; set; }
        public string captcha { get; set; }

    }
}
