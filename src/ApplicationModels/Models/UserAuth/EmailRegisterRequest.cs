/*
 * Email sign-up request with email, nickname, corporation id, password and plugin id; source is a
 * raw int and local_lang a string here, whereas the phone sign-up request uses enum types for
 * both.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.UserAuth
{
    public class EmailRegisterRequest
    {
        public string email { get; set; }
        public string nickname { get; set; }
        [JsonProperty(PropertyName = "corp_id")]
        public string corpId { get; set; }
        public string password { get; set; }
        public int source { get; set; }
        [JsonProperty(PropertyName = "local_lang")]
        public string localLang { get; set; }
        [JsonProperty(PropertyName = "plugin_id")]
        public string pluginId { get; set; }
    }
}
