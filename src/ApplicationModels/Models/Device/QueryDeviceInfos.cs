/*
 * Request body for looking up several devices in one call, sent as device_list.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    public class QueryDeviceInfos
    {
        /// <summary>
        /// 设备ID的数组
        /// </summary>
        [JsonProperty(PropertyName = "device_list")] public int[] deviceList { get; set; }
    }
}
