/*
 * Bind request holding a third-party open id, an access token and the user source, without the
 * OAuth signing fields.
 */
using Newtonsoft.Json;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.ThirdParty
{
    public class BindThirdRequest
    {
        [JsonProperty(PropertyName = "open_id")]
        public string openId { get; set; }
        [JsonProperty(PropertyName = "access_token")]
        public string accessToken { get; set; }
        public UserSource source { get; set; }

    }
}
