/*
 * SMS captcha request with the phone number and its zone, sent as phone_zone.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.User
{
    public class SmsCaptchaRequest
    {
        public string phone { get; set; }
        [JsonProperty(PropertyName = "phone_zone")]
        public string phoneZone { get; set; }
    }
}
