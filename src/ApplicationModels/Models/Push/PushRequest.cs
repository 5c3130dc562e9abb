/*
 * Holds two request bodies: registering pairs the app id with a device token, while unregistering
 * sends only the app id.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Push
{
    public class RegisterRequest
    {
        [JsonProperty(PropertyName = "app_id")]
        public string appId { get; set; }
        [JsonProperty(PropertyName = "device_token")]
        public string deviceToken { get; set; }
    }

    public class UnregisterRequest
    {
        [JsonProperty(PropertyName = "app_id")]
        public string appId { get; set; }
    }
}
