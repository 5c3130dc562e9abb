/*
 * Registration captcha request carrying the corporation id, phone number and phone zone, the last
 * two keyed as phone and phone_zone.
 */
using Newtonsoft.Json;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.UserAuth
{
    public class RegisterCaptchaRequest
    {
        [JsonProperty(PropertyName = "corp_id")]
        public string corpId { get; set; }
        public string phone { get; set; }
        [JsonProperty(PropertyName = "phone_zone")]
        public string phoneZone { get; set; }
    }
}
