/*
 * Request carrying an app id and an access token under the JSON names app_id and access_token.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.PluginAuthFunction
{
    public class ValidTokenRequest
    {
        [JsonProperty(PropertyName = "app_id")]
        public string appId { get; set; }
        [JsonProperty(PropertyName = "access_token")]
        public string accessToken { get; set; }
    }
}
