/*
 * Third-party login request with corporation id, open id, access token, user source, name,
 * resource and plugin id; the snake_case names come from the attributes, and by default the rest
 * serialize under their property names.
 */
using Newtonsoft.Json;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.ThirdPartyAuth
{
    public class AuthRequest
    {
        [JsonProperty(PropertyName = "corp_id")]
        public string corpId { set; get; }
        [JsonProperty(PropertyName = "open_id")]
        public string openId { set; get; }
        [JsonProperty(PropertyName = "access_token")]
        public string accessToken { set; get; }
        public UserSource source { set; get; }
        public string name { set; get; }
        public string resource { set; get; }
        [JsonProperty(PropertyName = "plugin_id")]
        public string pluginId { set; get; }
    }
}
