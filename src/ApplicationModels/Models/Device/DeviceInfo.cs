/*
 * Nested model for a device's pairing data. DeviceInfo holds the device_id string and a
 * SubscribedInfo, whose pairing member holds an id and key pair.
 */
namespace ApplicationModels.Models.Device
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Runtime.CompilerServices;

    public class DeviceInfo
    {
        [JsonProperty(PropertyName = "device_id")]
        public string deviceId { get; set; }
        public SubscribedInfo info { get; set; }
    }

    public class SubscribedInfo
    {
        public PairingInfo pairing { get; set; }
    }

    public class PairingInfo
    {
        public string id { get; set; }
        public string key { get; set; }
    }
}
