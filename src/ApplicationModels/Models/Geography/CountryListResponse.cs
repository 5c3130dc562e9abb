namespace ApplicationModels.Models.Geography
{
    using global::ApplicationModels.Models.Geography;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// 返回国家类型数组的容器类
    /// </summary>
    public class CountryListResponse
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
        public List<Country> Countries { get; set; }
    }

    /// <summary>
    /// 国家类型对象
    /// </summary>
    public class Country
    {
        /// <summary>
        /// 国家类型标识符
        /// </summary>
        [JsonProperty("country_code")]
        public string CountryCode { get; set; }

        /// <summary>
        /// 国家类型名称
        /// </summary>
        [JsonProperty("country_name")]
        public string CountryName { get; set; }

        /// <summary>
        /// 满足条件的国家数量
        /// </summary>
        [JsonProperty("count")]
        public int Count { get; set; }
    }
}
