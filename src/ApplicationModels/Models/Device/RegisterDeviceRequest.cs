/*
 * Device registration body: product id, MAC, name and access key, with the MCU and the firmware
 * each described by a string mod and an integer version.
 */
using Newtonsoft.Json;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.Device
{
    public class RegisterDeviceRequest
    {
        [JsonProperty(PropertyName = "product_id")]
        public string productId { get; set; }
        /// <summary>
        /// mac and name carry no attribute, so their JSON keys are the property names themselves.
        /// </summary>
        public string mac { get; set; }
        public string name { get; set; }

        [JsonProperty(PropertyName = "access_key")]
        public string accessKey { get; set; }

        [JsonProperty(PropertyName = "mcu_mod")]
        public string mcuMod { get; set; }

        [JsonProperty(PropertyName = "mcu_version")]
        public int mcuVersion { get; set; }

        [JsonProperty(PropertyName = "firmware_mod")]
        public string firmwareMod { get; set; }

        [JsonProperty(PropertyName = "firmware_version")]
        public int firmwareVersion { get; set; }
    }
}
