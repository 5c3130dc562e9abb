/*
 * Paged snapshot result: a count alongside a list of Snapshot entries. Each entry holds connection
 * state, timestamps, the rule id and a string-to-string map of data point values.
 */
namespace ApplicationModels.Models.Device
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class DeviceSnapshotResponse
    {
        public int count { get; set; }
        public List<Snapshot> list { get; set; }
    }

    public class Snapshot
    {
        /// <summary>
        /// Mapped from the _id key, not id.
        /// </summary>
        [JsonProperty(PropertyName = "_id")]
        public string id { get; set; }

        [JsonProperty(PropertyName = "device_id")]
        public int deviceId { get; set; }

        [JsonProperty(PropertyName = "cm_id")]
        public string cmId { get; set; }

        public string ip { get; set; }

        public bool online { get; set; }

        [JsonProperty(PropertyName = "last_online")]
        public string lastOnline { get; set; }

        [JsonProperty(PropertyName = "last_offline")]
        public string lastOffline { get; set; }

        [JsonProperty(PropertyName = "last_update")]
        public string lastUpdate { get; set; }

        [JsonProperty(PropertyName = "snapshot_date")]
        public string snapshotDate { get; set; }

        /// <summary>
        /// rule_id binds to an int here, while DeviceSnapshotRequest sends ruleId as a string.
        /// </summary>
        [JsonProperty(PropertyName = "rule_id")]
        public int ruleId { get; set; }

        /// <summary>
        /// Has no JsonProperty, so it binds to a dataPoints key by name, and every value is kept as
        /// a string.
        /// </summary>
        public IDictionary<string, string> dataPoints { get; set; }
    }
}
