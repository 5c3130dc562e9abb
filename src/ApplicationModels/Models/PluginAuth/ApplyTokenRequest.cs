/*
 * Request body whose only field, the app id, is sent as app_id.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.PluginAuth
{
    public class ApplyTokenRequest
    {
        [JsonProperty(PropertyName = "app_id")]
        public string appId { get; set; }
    }
}
