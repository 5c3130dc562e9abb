/*
 * List of IdentifyCode entries with a count and a modify_date string.
 */
namespace ApplicationModels.Models.Device_BLE
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class DeviceIdentifyCodesResponse
    {
        [JsonProperty(PropertyName = "modify_date")]
        public string modifyDate { get; set; }
        public int count { get; set; }
        public List<IdentifyCode> list { get; set; }
    }
}
