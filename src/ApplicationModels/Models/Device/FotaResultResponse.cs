/*
 * Firmware update results per application. ApplicationResponse maps an application key to a
 * FotaState holding the result, timing, size, address range, progress and state text. The three
 * constants give the key strings for the cutting, charging station and main applications.
 */
namespace ApplicationModels.Models.Device
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class FotaResultResponse
    {
        public const string CuttingApplication = @"CUTTING_APPLICATION";
        public const string ChargingStationApplication = @"CS_APPLICATION";
        public const string MainApplication = @"MAIN_APPLICATION";

        /// <summary>
        /// Unattributed, so it binds to the ApplicationResponse key by name. A key outside the
        /// constants still lands in the dictionary.
        /// </summary>
        public Dictionary<string, FotaState> ApplicationResponse { get; set; }
    }

    public class FotaState
    {
        [JsonProperty(PropertyName = "result")]
        public bool Result { get; set; }
        [JsonProperty(PropertyName = "start_time")]
        public DateTime StartTime { get; set; }
        [JsonProperty(PropertyName = "size")]
        public long Size { get; set; }
        [JsonProperty(PropertyName = "start_address")]
        public int StartAddress { get; set; }
        [JsonProperty(PropertyName = "length")]
        public int Length { get; set; }
        [JsonProperty(PropertyName = "progress")]
        public double Progress { get; set; }
        [JsonProperty(PropertyName = "state")]
        public string State { get; set; }
        [JsonProperty(PropertyName = "latest_time")]
        public DateTime LatestTime { get; set; }
    }
}
