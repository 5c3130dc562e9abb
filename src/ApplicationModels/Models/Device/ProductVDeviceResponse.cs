using System.Collections.Generic;
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    /// <summary>
    /// The login, logout and update times are kept as raw strings and are not parsed.
    /// </summary>
    public class ProductVDeviceResponse
    {
        /// <summary>
        /// 设备都unique id
        /// </summary>
        [JsonProperty(PropertyName = "device_id")]
        public int deviceId { get; set; }

        /// <summary>
        /// IMEI or SN
        /// </summary>
        [JsonProperty(PropertyName = "cm_id")]
        public string cmId { get; set; }

        /// <summary>
        /// ip, online and dataPoints have no attributes, so they bind to keys with their C# names,
        /// matched case-insensitively when reading.
        /// </summary>
        public string ip { get; set; }

        /// <summary>
        /// 设备是否在线
        /// </summary>
        public bool online { get; set; }

        /// <summary>
        /// 设备连接云的最新时间
        /// </summary>
        [JsonProperty(PropertyName = "last_login")]
        public string lastLogin { get; set; }

        /// <summary>
        /// 设备和云断开的时间
        /// </summary>
        [JsonProperty(PropertyName = "last_logout")]
        public string lastLogout { get; set; }

        /// <summary>
        /// 最后一次设备连接云的时间
        /// </summary>
        [JsonProperty(PropertyName = "last_update")]
        public string lastUpdate { get; set; }

        /// <summary>
        /// 设备上线次数
        /// </summary>
        [JsonProperty(PropertyName = "online_count")]
        public long onlineCount { get; set; }

        /// <summary>
        /// 详细数据
        /// </summary>
        public IDictionary<string, string> dataPoints { get; set; }
    }
}
