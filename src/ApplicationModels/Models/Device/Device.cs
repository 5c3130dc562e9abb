namespace ApplicationModels.Models.Device
{
    using Newtonsoft.Json;
    using static XLinkHttpModels.XLinkRestfulEnum;

    /// <summary>
    /// 设备实体类
    /// </summary>
    public class Device
    {
        /// <summary>
        /// 设备唯一识别码id
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 设备Mac码
        /// </summary>
        public string mac { get; set; }

        /// <summary>
        /// 是否激活
        /// </summary>
        [JsonProperty(PropertyName = "is_active")]
        public bool isActive { get; set; }

        /// <summary>
        /// 激活设备时间
        /// </summary>
        [JsonProperty(PropertyName = "active_date")]
        public string activeDate { get; set; }

        /// <summary>
        /// 是否在线
        /// </summary>
        [JsonProperty(PropertyName = "is_online")]
        public bool isOnline { get; set; }

        /// <summary>
        /// 最好登录时间，注意这个时间只有云端登录才记录
        /// </summary>
        [JsonProperty(PropertyName = "last_login")]
        public string lastLogin { get; set; }

        /// <summary>
        /// 激活码
        /// </summary>
        [JsonProperty(PropertyName = "active_code")]
        public string activeCode { get; set; }

        /// <summary>
        /// 授权码
        /// </summary>
        [JsonProperty(PropertyName = "authorize_code")]
        public string authorizeCode { get; set; }

        /// <summary>
        /// 微控制器型号
        /// </summary>
        [JsonProperty(PropertyName = "mcu_mod")]
        public string mcuMod { get; set; }

        /// <summary>
        /// 微控制器固件/软件版本号
        /// </summary>
        [JsonProperty(PropertyName = "mcu_version")]
        public int mcuVersion { get; set; }

        /// <summary>
        /// 通信模块型号
        /// </summary>
        [JsonProperty(PropertyName = "firmware_mod")]
        public string firmwareMod { get; set; }

        /// <summary>
        /// 通信模块固件/软件版本号
        /// </summary>
        [JsonProperty(PropertyName = "firmware_version")]
        public int firmwareVersion { get; set; }

        /// <summary>
        /// 产品标识，设备类型的唯一标识。
        /// </summary>
        [JsonProperty(PropertyName = "product_id")]
        public string productId { get; set; }

        /// <summary>
        /// 账户体系访问密钥
        /// </summary>
        [JsonProperty(PropertyName = "access_key")]
        public int accessKey { get; set; }

        /// <summary>
        /// role and source have no JsonProperty, so they bind to the JSON keys role and source.
        /// Json.NET accepts either an enum's number or its member name.
        /// </summary>
        public DeviceSubscribeRole role { get; set; }

        /// <summary>
        /// authority is a public field, not a property, and defaults to RW. Json.NET still binds
        /// public fields, so JSON without authority leaves RW. Code that reflects only over
        /// properties skips it.
        /// </summary>
        public DeviceAuthority authority = DeviceAuthority.RW;

        /// <summary>
        /// The mcu and firmware versions and accessKey above are ints, so a non-numeric JSON value
        /// for any of them fails deserialization. The dates stay the strings as received.
        /// </summary>
        public SubscribeSource source { get; set; }

        /// <summary>
        /// 设备唯一标识码(序列号)
        /// </summary>
        public string sn { get; set; }

        /// <summary>
        /// 设备昵称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 设备出厂日期
        /// </summary>
        [JsonProperty(PropertyName = "soft_init_date")]
        public string softInitDate { get; set; }

        /// <summary>
        /// 设备开通时间，用于管期按月数统计设备
        /// </summary>
        [JsonProperty(PropertyName = "subscribe_date")]
        public string subscribeDate { get; set; }

        /// <summary>
        /// 雨水传感器开关状态
        /// </summary>
        [JsonProperty(PropertyName = "is_rain_sensor_on")]
        public bool isRainSensorOn { set; get; }

    }
}
