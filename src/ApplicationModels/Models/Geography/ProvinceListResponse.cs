namespace ApplicationModels.Models.Geography
{
    using global::ApplicationModels.Models.Geography;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// 返回省份类型数组的容器类
    /// </summary>
    public class ProvinceListResponse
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
        public List<Province> Provinces { get; set; }
    }

    /// <summary>
    /// 省份类型对象
    /// </summary>
    public class Province
    {
        /// <summary>
        /// 省份类型标识符
        /// </summary>
        [JsonProperty("province_code")]
        public string ProvinceCode { get; set; }

        /// <summary>
        /// 省份类型名称
        /// </summary>
        [JsonProperty("province_name")]
        public string ProvinceName { get; set; }

        /// <summary>
        /// 满足条件的省份数量
        /// </summary>
        [JsonProperty("count")]
        public int Count { get; set; }
    }
}
