/*
 * Upgrade check models. DeviceUpgradeCheckRequest sends product, type, current version and
 * identify as strings. DeviceUpgradeCheckResponse returns an upgrade task with from and target
 * version numbers, URLs, MD5 strings and sizes, plus a Scope of category and device list.
 */
namespace ApplicationModels.Models.Device_BLE
{
    using Newtonsoft.Json;
    using System;

    public class DeviceUpgradeCheckRequest
    {
        [JsonProperty(PropertyName = "product_id")]
        public string productId { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "current_version")]
        public string currentVersion { get; set; }

        public string identify { get; set; }
    }

    /// <summary>
    /// Property names match the snake_case keys directly, so no JsonProperty attributes are needed.
    /// </summary>
    public class DeviceUpgradeCheckResponse
    {
        public string id { get; set; }

        public string product_id { get; set; }

        public string name { get; set; }

        public string description { get; set; }

        public int from_version { get; set; }

        public string from_version_url { get; set; }

        public string from_version_md5 { get; set; }

        public int from_version_size { get; set; }

        public int target_version { get; set; }

        public string target_version_url { get; set; }

        public string target_version_md5 { get; set; }

        public int target_version_size { get; set; }

        public int upgrade_count { get; set; }

        public int status { get; set; }

        public int type { get; set; }

        /// <summary>
        /// identify is an int here but a string in the request.
        /// </summary>
        public int identify { get; set; }

        public Scope scope { get; set; }
    }

    public class Scope
    {
        public int category { get; set; }

        public string device_list { get; set; }
    }
}
