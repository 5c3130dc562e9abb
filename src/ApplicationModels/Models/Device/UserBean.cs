/*
 * One user's link to a device: user id, subscription role, nickname and from_id.
 */
using Newtonsoft.Json;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.Device
{
    public class UserBean
    {
        [JsonProperty(PropertyName = "user_id")]
        public int userId { get; set; }

        /// <summary>
        /// role is a public field without an attribute, so its key is "role".
        /// </summary>
        public DeviceSubscribeRole role;

        public string nickname { get; set; }

        [JsonProperty(PropertyName = "from_id")]
        public int fromId { get; set; }
    }
}
