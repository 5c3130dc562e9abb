/*
 * Flat model of a device status report: wireless connection, signal quality, mower main and sub
 * state, status flags, battery, next start and its source, plus the raw payload string.
 */
namespace ApplicationModels.Models.Device
{
    using Newtonsoft.Json;

    public class DeviceStatusDatapoint
    {
        [JsonProperty(PropertyName = "wireless_connection_status")]
        public int WirelessConnectionStatus { get; set; }

        /// <summary>
        /// next_start is an int here but a long in DeviceBackendStatusDataPoint.
        /// </summary>
        [JsonProperty(PropertyName = "next_start")]
        public int NextStart { get; set; }

        [JsonProperty(PropertyName = "payload")]
        public string Paylaod { get; set; }


        [JsonProperty(PropertyName = "signal_quality")]
        public int SignalQuality { get; set; }

        [JsonProperty(PropertyName = "mower_sub_state")]
        public int MowerSubState { get; set; }

        /// <summary>
        /// Kept as a single int, with the individual flags not split out.
        /// </summary>
        [JsonProperty(PropertyName = "status_flags")]
        public int StatusFlags { get; set; }

        [JsonProperty(PropertyName = "mower_main_state")]
        public int MowerMainState { get; set; }

        [JsonProperty(PropertyName = "source_for_next_start")]
        public int SourceForNextStart { get; set; }

        [JsonProperty(PropertyName = "battery_status")]
        public int BatteryStatus { get; set; }
    }
}
