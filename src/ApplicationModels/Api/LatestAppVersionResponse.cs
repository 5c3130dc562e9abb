/*
 * Describes the newest app release as exchanged in JSON, with Newtonsoft attributes mapping
 * snake_case keys onto the C# properties. An iOS subclass extends the same object with its own
 * identifier and timestamps.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Api
{
    /// <summary>
    /// The checksum always travels under the JSON key md5, although its comment says Android values
    /// are SHA-256 and iOS values MD5.
    /// </summary>
    public class LatestAppVersionResponse
    {
        /// <summary>
        /// 下载地址
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        [JsonProperty("version")]
        public string ApkVersion { get; set; }

        /// <summary>
        /// 版本说明
        /// </summary>
        [JsonProperty("illustration")]
        public string Description { get; set; }

        /// <summary>
        /// 文件校验（adr填写sha256，ios填写md5）
        /// </summary>
        [JsonProperty("md5")]
        public string Md5 { get; set; }

        /// <summary>
        /// 是否需要强制更新
        /// </summary>
        [JsonProperty("is_compel")]
        public bool ForceUpdate { get; set; }
    }
    
    /// <summary>
    /// Inherits every base property, so one JSON object carries both the base keys and the iOS-only
    /// keys below.
    /// </summary>
    public class LatestiOSAppVersionResponse : LatestAppVersionResponse
    {
        /// <summary>
        /// ipa Id
        /// </summary>
        [JsonProperty("id")]
        public string IpaId { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        [JsonProperty("update_time")]
        public System.DateTime VersionUpdatedTime { get; set; }

        /// <summary>
        /// 版本创建时间
        /// </summary>
        [JsonProperty("create_time")]
        public System.DateTime VersionCreatedTime { get; set; }

    }
}
