/*
 * Query for device snapshots: sort order, paging, a begin-end time range and a rule id.
 */
namespace ApplicationModels.Models.Device
{
    using Newtonsoft.Json;

    public class DeviceSnapshotRequest
    {
        /// <summary>
        /// sortByDate is a public field, which Newtonsoft serializes just like the properties.
        /// </summary>
        [JsonProperty(PropertyName = "sort_by_date")]
        public XLinkHttpModels.XLinkRestfulEnum.Sort sortByDate;

        public int offset { set; get; } //不设置为0
        public int limit { set; get; } //不设置为15

        public QueryDate date { get; set; }

        [JsonProperty(PropertyName = "rule_id")]
        public string ruleId { set; get; }
    }

    public class QueryDate
    {
        public long begin { get; set; }
        public long end { get; set; }
    }

}
