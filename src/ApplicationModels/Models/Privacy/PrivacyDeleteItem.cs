/*
 * Identifies one privacy entry to delete by its privacy_id.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Privacy
{
    public class PrivacyDeleteItem
    {
        [JsonProperty(PropertyName = "privacy_id")]
        public int PrivacyId { get; set; }
    }
}
