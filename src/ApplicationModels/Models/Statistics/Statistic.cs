/*
 * Models a datapoint statistics exchange: the request names datapoints, a fineness and a date
 * range, and the response returns the fineness with Statistic entries, each naming a datapoint and
 * a mode and listing dated values. The request and response classes have no access modifier and so
 * are internal, while Statistic and Value are public; dates and values stay strings for callers to
 * parse.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.Statistics
{
    class SnapshotStatisticRequest
    {
        public List<string> datapoint { get; set; }
        public StatisticFineness fineness { get; set; }
        [JsonProperty(PropertyName = "date_start")]
        public string dateStart { get; set; }
        [JsonProperty(PropertyName = "date_end")]
        public string dateEnd { get; set; }
    }

    class SnapshotStatisticResponse
    {
        public StatisticFineness fineness { get; set; }
        public List<Statistic> list { get; set; }
    }

    public class Statistic
    {
        public string datapoint { get; set; }
        public StatisticMode mode { get; set; }
        [JsonProperty(PropertyName = "value_list")]
        public List<Value> valueList { get; set; }
    }

    public class Value
    {
        public string date { get; set; }
        public string value { get; set; }
    }

}
