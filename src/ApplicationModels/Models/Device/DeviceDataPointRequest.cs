/*
 * Request models for writing data points. The obsolete DeviceDataPointRequest adds source,
 * write-back and expiry settings around a command list. DeviceCommand pairs a data point index
 * with a value.
 */
namespace ApplicationModels.Models.Device
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using static XLinkHttpModels.XLinkRestfulEnum;

    [Obsolete]
    public class DeviceDataPointRequest
    {
        public DataPointSource source { get; set; }

        /// <summary>
        /// 是否开启同步设备
        /// </summary>
        [JsonProperty(PropertyName = "write_back")]
        public bool writeBack { get; set; }

        /// <summary>
        /// 同步Command过期时间
        /// </summary>
        [JsonProperty(PropertyName = "sync_expire")]
        public string syncExpire { set; get; }

        public List<DeviceCommand> command { set; get; }
    }

    public class DeviceCommand
    {
        public int index { get; set; }

        /// <summary>
        /// Typed as object, so any JSON value type serializes as given.
        /// </summary>
        public object value { get; set; }
    }
}
