/*
 * Describes one privacy configuration item to create; IsRequired travels as the JSON name musted,
 * and by default the other fields use their property names.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Privacy
{
    public class PrivacyConfigurationItemRequest
    {
        public string Field { get; set; }
        public string Property { get; set; }
        public string Usage { get; set; }
        public ConfigurationItemType Type { get; set; }
        [JsonProperty(PropertyName = "musted")]
        public bool IsRequired { get; set; }
    }
}
