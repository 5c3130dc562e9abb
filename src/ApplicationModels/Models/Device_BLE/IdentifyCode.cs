/*
 * One identification code record: voltage and current, brand, hardware and firmware version
 * numbers, and the full and shortened code strings, mapped from snake_case keys.
 */
namespace ApplicationModels.Models.Device_BLE
{
    using Newtonsoft.Json;

    public class IdentifyCode
    {
        [JsonProperty(PropertyName = "voltage_current")]
        public string voltageCurrent { get; set; }

        public string brand { get; set; }

        [JsonProperty(PropertyName = "hw_version")]
        public int hwVersion { get; set; }

        [JsonProperty(PropertyName = "fw_version")]
        public int fwVersion { get; set; }

        [JsonProperty(PropertyName = "identification_code")]
        public string identificationCode { get; set; }

        [JsonProperty(PropertyName = "shorten_ic")]
        public string shortenIc { get; set; }
    }
}
