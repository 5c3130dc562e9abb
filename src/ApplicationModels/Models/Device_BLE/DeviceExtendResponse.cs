/*
 * Extended device data: name, receipt picture and lock account, each a string mapped from a
 * snake_case key.
 */
namespace ApplicationModels.Models.Device_BLE
{
    using Newtonsoft.Json;

    public class DeviceExtendResponse
    {
        [JsonProperty(PropertyName = "device_name")]
        public string DeviceName { set; get; }

        [JsonProperty(PropertyName = "receipt_picture")]
        public string ReceiptPicture { set; get; }

        [JsonProperty(PropertyName = "lock_account")]
        public string LockAccount { set; get; }
    }
}
