/*
 * Privacy configuration item as returned, adding its id and owning app id to the request model's
 * fields; AppId is an int here while other models carry app ids as strings, and IsRequired again
 * maps to musted.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Privacy
{
    public class PrivacyConfigurationItemResponse
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "app_id")]
        public int AppId { get; set; }
        public string Field { get; set; }
        public string Property { get; set; }
        public string Usage { get; set; }
        public ConfigurationItemType Type { get; set; }
        [JsonProperty(PropertyName = "musted")]
        public bool IsRequired { get; set; }
    }
}
