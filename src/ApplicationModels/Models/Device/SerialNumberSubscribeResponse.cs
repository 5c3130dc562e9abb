/*
 * Reply to a serial-number subscription with id, mac, pid and sn. Every field is a string,
 * including Id, unlike the integer device ids used elsewhere.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    public class SerialNumberSubscribeResponse
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "mac")]
        public string Mac { get; set; }
        [JsonProperty(PropertyName = "pid")]
        public string Pid { get; set; }
        [JsonProperty(PropertyName = "sn")]
        public string Sn { get; set; }
    }
}
