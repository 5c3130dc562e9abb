/*
 * Request to share a device, naming the target by user id, user name or open id with its source,
 * and carrying authority, mode and extend data.
 */
using Newtonsoft.Json;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.Device
{
    /// <summary>
    ///     分享设备给用户
    /// </summary>
    public class ShareDeviceRequest
    {
        /// <summary>
        /// expire starts at 2 * 60 * 60 = 7200 and, as a public field, is serialized under its own
        /// name.
        /// </summary>
        public int expire = 2 * 60 * 60;
        [JsonProperty(PropertyName = "device_id")]
        public int deviceId { get; set; }

        [JsonProperty(PropertyName = "user_id")]
        public int userId { get; set; }

        public string user { get; set; }

        [JsonProperty(PropertyName = "open_id")]
        public string openId { get; set; }

        [JsonProperty(PropertyName = "source")]
        public UserSource openIdSource { get; set; }
        public DeviceAuthority authority = DeviceAuthority.RW;
        public ShareMode mode { get; set; }
        public string extend { get; set; }
    }
}
