/*
 * Unsubscribe body sending the device id as a string under device_id.
 */
using Newtonsoft.Json;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.Device
{
    public class UnSubscribeRequest
    {
        [JsonProperty(PropertyName = "device_id")]
        public string deviceId { get; set; }
    }
}
