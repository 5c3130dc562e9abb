/*
 * Request and reply for asking whether new software exists. The request reports major, minor and
 * build numbers for three mower applications (main, cutting and cs) plus a request time. The reply
 * returns an sw_update action with the inherited return fields.
 */
using System;
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    public class NewSoftwareAvailableAndVersionsRequest
    {
        [JsonProperty("mower_main_application_major_sw_version")]
        public int MainAppMajor { get; set; }
        [JsonProperty("mower_main_application_minor_sw_version")]
        public int MainAppMinor { get; set; }
        [JsonProperty("mower_main_application_build_no")]
        public int MainAppBuild { get; set; }
        [JsonProperty("mower_cutting_application_major_sw_version")]
        public int CuttingAppMajor { get; set; }
        [JsonProperty("mower_cutting_application_minor_sw_version")]
        public int CuttingAppMinor { get; set; }
        [JsonProperty("mower_cutting_application_build_no")]
        public int CuttingAppBuild { get; set; }
        [JsonProperty("mower_cs_application_major_sw_version")]
        public int CsAppMajor { get; set; }
        [JsonProperty("mower_cs_application_minor_sw_version")]
        public int CsAppMinor { get; set; }
        /// <summary>
        /// Reads and writes mower_cs_application_build_no, the cs counterpart of MainAppBuild and
        /// CuttingAppBuild.
        /// </summary>
        [JsonProperty("mower_cs_application_build_no")]
        public int CsAppBuildl { get; set; }
        /// <summary>
        /// request_time is a DateTime, so its text form on the wire depends on the serializer's
        /// date settings.
        /// </summary>
        [JsonProperty("request_time")]
        public DateTime RequestTime { get; set; }
    }

    public class NewSoftwareAvailableAndVersionsResponse : ReturnResponseBase
    {
        [JsonProperty("sw_update")]
        public SwUpdateAction SwUpdate { get; set; }
    }
}
