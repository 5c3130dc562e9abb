/*
 * One share invitation record: invite code, sender and receiver ids and names, the device,
 * authority, state and share mode. It also holds the generation, expiry, acceptance and cancel
 * dates.
 */
using Newtonsoft.Json;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.Device
{
    public class ShareDeviceItem
    {
        [JsonProperty(PropertyName = "invite_code")]
        public string inviteCode { get; set; }

        [JsonProperty(PropertyName = "from_id")]
        public int fromId { get; set; }

        [JsonProperty(PropertyName = "from_user")]
        public string fromUser { get; set; }

        [JsonProperty(PropertyName = "from_name")]
        public string fromName { get; set; }

        [JsonProperty(PropertyName = "user_id")]
        public int userId { get; set; }

        [JsonProperty(PropertyName = "to_user")]
        public string toUser { get; set; }

        [JsonProperty(PropertyName = "to_name")]
        public string toName { get; set; }

        [JsonProperty(PropertyName = "device_id")]
        public int deviceId { get; set; }
        /// <summary>
        /// authority is a public field with no attribute, so it is keyed "authority" and holds
        /// DeviceAuthority.RW until the JSON supplies a value.
        /// </summary>
        public DeviceAuthority authority = DeviceAuthority.RW;
        public ShareStatus state { get; set; }

        /// <summary>
        /// All four dates stay raw strings; no parsing or format check happens here.
        /// </summary>
        [JsonProperty(PropertyName = "gen_date")]
        public string genDate { get; set; }

        [JsonProperty(PropertyName = "expire_date")]
        public string expireDate { get; set; }

        [JsonProperty(PropertyName = "accept_date")]
        public string acceptDate { get; set; }

        [JsonProperty(PropertyName = "cancel_date")]
        public string cancelDate { get; set; }
        public int visible { get; set; }

        [JsonProperty(PropertyName = "share_mode")]
        public ShareMode shareMode { get; set; }
        /// <summary>
        /// id is a string, while fromId, userId and deviceId are integers.
        /// </summary>
        public string id { get; set; }
        public string extend { get; set; }
    }
}
