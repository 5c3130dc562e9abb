/*
 * Newtonsoft.Json model describing one data point definition: its index, value range, read and
 * write flags, default value, source and expression. Attributed properties bind snake_case keys,
 * and the rest bind by property name.
 */
namespace ApplicationModels.Models.Device
{
    using Newtonsoft.Json;
    using static XLinkHttpModels.XLinkRestfulEnum;

    public class DataPointsResponse
    {
        public string id { get; set; }

        public string name { get; set; }

        public short index { get; set; }

        public string description { get; set; }

        public string symbol { get; set; }

        [JsonProperty(PropertyName = "is_collect")]
        public bool isCollect { get; set; }

        /// <summary>
        /// min and max are longs, so bounds beyond the int range still deserialize, while
        /// defaultValue is held as a string.
        /// </summary>
        public long min { get; set; }

        public long max { get; set; }

        [JsonProperty(PropertyName = "is_read")]
        public bool isRead { get; set; }

        [JsonProperty(PropertyName = "is_write")]
        public bool isWrite { get; set; }

        [JsonProperty(PropertyName = "default_value")]
        public string defaultValue { get; set; }

        public DataPointSource source { get; set; }

        public string expression { get; set; }
    }
}
