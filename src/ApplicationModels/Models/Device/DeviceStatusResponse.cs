/*
 * Model of a device's live status: online count, connection protocol, a string-keyed map of data
 * points, connection id and IP, login and update times, online flag and last logout.
 * DeviceDataPoint holds each point's report time and value as strings.
 */
namespace ApplicationModels.Models.Device
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class DeviceStatusResponse
    {
        [JsonProperty(PropertyName = "online_count")]
        public int OnlineCount { get; set; }

        /// <summary>
        /// 1 : TCP
        /// 2 : WebSocket
        /// </summary>
        [JsonProperty(PropertyName = "conn_prot")]
        public int ConnProt { get; set; }

        /// <summary>
        /// Keys are strings, and each value pairs a report time with a string value, so callers
        /// convert values themselves.
        /// </summary>
        [JsonProperty(PropertyName = "datapoints")]
        public IDictionary<string, DeviceDataPoint> Datapoints { get; set; }

        [JsonProperty(PropertyName = "device_id")]
        public int DeviceId { get; set; }

        [JsonProperty(PropertyName = "cm_id")]
        public string CmId { get; set; }

        /// <summary>
        /// Parsed into DateTime, unlike last_logout, which is a string and so can take a JSON null.
        /// </summary>
        [JsonProperty(PropertyName = "last_login")]
        public DateTime LastLogin { get; set; }

        [JsonProperty(PropertyName = "ip")]
        public string Ip { get; set; }

        /// <summary>
        /// 最后一次状态更新时间
        /// </summary>
        [JsonProperty(PropertyName = "last_update")]
        public DateTime LastUpdate { get; set; }

        [JsonProperty(PropertyName = "online")]
        public bool Online { get; set; }

        /// <summary>
        /// 上次登出时间，设备上线时为null
        /// </summary>
        [JsonProperty(PropertyName = "last_logout")]
        public string LastLogout { get; set; }
    }

    public class DeviceDataPoint
    {
        [JsonProperty(PropertyName = "report_time")]
        public string ReportTime { get; set; }
        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }
}
