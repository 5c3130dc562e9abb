/*
 * A user's choice for one privacy entry, saying whether its data may be used and whether it may be
 * stored, sent as can_used and can_stored.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Privacy
{
    public class PrivacyItem
    {
        [JsonProperty(PropertyName = "privacy_id")]
        public int PrivacyId { get; set; }
        [JsonProperty(PropertyName = "can_used")]
        public bool CanUsed { get; set; }
        [JsonProperty(PropertyName = "can_stored")]
        public bool CanStored { get; set; }
    }

}
