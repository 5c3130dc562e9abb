/*
 * Request to subscribe a Bluetooth device: activation code, mac, product id, MCU and firmware
 * models with int versions, and a reset flag.
 */
namespace ApplicationModels.Models.Device_BLE
{
    using Newtonsoft.Json;

    public class SubscribeBluetoothRequest
    {
        [JsonProperty(PropertyName = "active_code")]
        public string activeCode { get; set; }

        public string mac { get; set; }

        [JsonProperty(PropertyName = "product_id")]
        public string productId { get; set; }

        [JsonProperty(PropertyName = "mcu_mod")]
        public string mcuMod { get; set; }

        [JsonProperty(PropertyName = "mcu_version")]
        public int mcuVersion { get; set; }

        [JsonProperty(PropertyName = "firmware_mod")]
        public string firmwareMod { get; set; }

        [JsonProperty(PropertyName = "firmware_version")]
        public int firmwareVersion { get; set; }

        /// <summary>
        /// Has no JsonProperty, so it serializes as reset, and as a bool it is sent as false when
        /// unset.
        /// </summary>
        public bool reset { get; set; }
    }
}
