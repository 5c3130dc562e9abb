/*
 * Reply to a serial-number lookup giving a result text, an active flag, the device id, the product
 * id and the MAC.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    public class SerialNumberResponse
    {
        [JsonProperty(PropertyName = "result")]
        public string Result { get; set; }
        /// <summary>
        /// IsActive is a string, not a bool, so callers compare its text.
        /// </summary>
        [JsonProperty(PropertyName = "is_active")]
        public string IsActive { get; set; }
        [JsonProperty(PropertyName = "device_id")]
        public int DeviceId { get; set; }
        [JsonProperty(PropertyName = "product_id")]
        public string ProductId { get; set; }
        [JsonProperty(PropertyName = "mac")]
        public string Mac { get; set; }
    }
}
