/*
 * Phone sign-up request with phone and phone_zone, nickname, corp_id, verifycode, password and
 * plugin_id, plus source and local_lang typed as enums, unlike the int and string that the email
 * sign-up request uses for them.
 */
using Newtonsoft.Json;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.UserAuth
{
    public class PhoneRegisterRequest
    {
        public string phone { get; set; }
        [JsonProperty(PropertyName = "phone_zone")]
        public string phoneZone { get; set; }
        public string nickname { get; set; }
        [JsonProperty(PropertyName = "corp_id")]
        public string corpId { get; set; }
        public string verifycode { get; set; }
        public string password { get; set; }
        public UserSource source { get; set; }
        [JsonProperty(PropertyName = "local_lang")]
        public LocalLang localLang { get; set; }
        [JsonProperty(PropertyName = "plugin_id")]
        public string pluginId { get; set; }

    }
}
