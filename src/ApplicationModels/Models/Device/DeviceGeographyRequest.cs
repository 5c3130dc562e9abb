/*
 * Device location request held in public fields. Each one serializes under its own field name,
 * since none carries a JsonProperty.
 */
namespace ApplicationModels.Models.Device
{
    using Newtonsoft.Json;

    public class DeviceGeographyRequest
    {
        public double lon;   //经度
        public double lat;   //纬度
        public string country;         //国家
        public string province;        //省份
        public string city;            //城市
        public string district;        //区域
    }
}
