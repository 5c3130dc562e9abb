/*
 * Paged list query made of an untyped array of query terms plus limit and offset, all sent under
 * lowercase JSON names.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Privacy
{
    /// <summary>
    /// 隐私配置模型
    /// </summary>
    public class PrivacyConfigurationItemListRequest
    {
        [JsonProperty(PropertyName = "query")]
        public object[] Query { get; set; }
        [JsonProperty(PropertyName = "limit")]
        public int Limit { get; set; }
        [JsonProperty(PropertyName = "offset")]
        public int Offset { get; set; }
    }
}
