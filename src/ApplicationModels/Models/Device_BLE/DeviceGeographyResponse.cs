/*
 * Device location as returned by the service. JsonProperty maps lon and lat to Longitude and
 * Latitude. The update time and the country, province, city and district names are kept as
 * strings.
 */
namespace ApplicationModels.Models.Device_BLE
{
    using Newtonsoft.Json;

    /// <summary>
    /// 设备地理位置实体类
    /// </summary>
    public class DeviceGeographyResponse
    {
        /// <summary>
        /// device_id is a string here, while DeviceResponse holds its id as an int.
        /// </summary>
        [JsonProperty(PropertyName = "device_id")]
        public string DeviceId { set; get; }

        /// <summary>
        /// 经度
        /// </summary>
        [JsonProperty(PropertyName = "lon")]
        public double Longitude { set; get; }

        /// <summary>
        /// 纬度
        /// </summary>
        [JsonProperty(PropertyName = "lat")]
        public double Latitude { set; get; }

        [JsonProperty(PropertyName = "update_time")]
        public string UpdateTime { set; get; }

        [JsonProperty(PropertyName = "country")]
        public string Country { set; get; }

        [JsonProperty(PropertyName = "province")]
        public string Province { set; get; }

        [JsonProperty(PropertyName = "city")]
        public string City { set; get; }

        [JsonProperty(PropertyName = "district")]
        public string District { set; get; }
    }
}
