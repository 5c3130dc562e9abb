namespace ApplicationModels.Models.Geography
{
    using global::ApplicationModels.Models.Geography;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// 返回城市类型数组的容器类
    /// </summary>
    public class CityListResponse
    {
        /// <summary>
        /// 满足条件的类型模块的数量
        /// </summary>
        [JsonProperty("count")]
        public int Count { get; set; }

        /// <summary>
        /// 满足条件的类型模块列表
        /// </summary>
        [JsonProperty("list")]
        public List<City> Cities { get; set; }
    }

    /// <summary>
    /// 城市类型对象
    /// </summary>
    public class City
    {
        /// <summary>
        /// 城市类型标识符
        /// </summary>
        [JsonProperty("city_code")]
        public string CityCode { get; set; }

        /// <summary>
        /// 城市类型名称
        /// </summary>
        [JsonProperty("city_name")]
        public string CityName { get; set; }

        /// <summary>
        /// 满足条件的城市数量
        /// </summary>
        [JsonProperty("count")]
        public int Count { get; set; }
    }
}
