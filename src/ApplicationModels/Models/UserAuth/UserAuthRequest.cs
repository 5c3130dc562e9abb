/*
 * Password login body with corporation id, phone, phone_zone and email, plus password and
 * resource; all are strings, so by default unset ones are sent as null.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.UserAuth
{
    public class UserAuthRequest
    {
        [JsonProperty(PropertyName = "corp_id")]
        public string corpId { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        [JsonProperty(PropertyName = "phone_zone")]
        public string phoneZone { get; set; }
        public string password { get; set; }
        public string resource { get; set; }
    }
}
