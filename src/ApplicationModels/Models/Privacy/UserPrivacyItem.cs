/*
 * One privacy datum: the privacy_id it belongs to and its data as a string.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Privacy
{
    public class UserPrivacyItem
    {
        [JsonProperty(PropertyName = "privacy_id")]
        public int PrivacyId { get; set; }
        public string Data { get; set; }
    }
}
