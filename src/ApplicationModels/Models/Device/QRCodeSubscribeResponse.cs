using System.Collections.Generic;
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    /// <summary>
    /// id, mac and sn bind by their C# names. Here id is an int, while
    /// SerialNumberSubscribeResponse reads id as a string.
    /// </summary>
    public class QRCodeSubscribeResponse
    {
        /// <summary>
        /// 设备唯一标识--->   全局唯一，用来唯一标记设备的一个ID
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// mac地址--->也可作为设备序列号
        /// </summary>
        public string mac { get; set; }

        /// <summary>
        /// productId----->工作间上用于mapping一个唯一的product
        /// </summary>
        [JsonProperty(PropertyName = "product_id")] public string productId { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string sn { get; set; }

        /// <summary>
        /// 自定义属性，用于client的显示控制
        /// </summary>
        [JsonProperty(PropertyName = "custom_property")] public IDictionary<string, string> customProperty { get; set; }
    }
}
