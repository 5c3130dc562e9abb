/*
 * Three Newtonsoft.Json models for data points reported to the backend: an error record, a
 * position fix and a status record. Each one carries a request_time bound to DateTime. The error
 * and status records also keep the raw request_payload string alongside the parsed fields. The
 * classes do not reference each other, and every field is bound through an explicit JsonProperty
 * name.
 */
namespace ApplicationModels.Models.Device
{
    using global::ApplicationModels.Models.Device;
    using Newtonsoft.Json;
    using System;

    public class DeviceBackendErrorDataPoint
    {
        [JsonProperty(PropertyName = "current_mower_main_state")]
        public int MowerState { get; set; }

        [JsonProperty(PropertyName = "event_id")]
        public int EventId { get; set; }

        /// <summary>
        /// Bound to a long rather than an int, so timestamp values above the int range deserialize
        /// without overflow.
        /// </summary>
        [JsonProperty(PropertyName = "timestamp_for_error")]
        public long TimeStampForError { get; set; }

        [JsonProperty(PropertyName = "previous_mower_main_state")]
        public int PreviousMowerState { get; set; }

        [JsonProperty(PropertyName = "mower_sub_state")]
        public int MowerSubState { get; set; }

        [JsonProperty(PropertyName = "pitch_angle")]
        public int PitchAngle { get; set; }

        [JsonProperty(PropertyName = "roll_angle")]
        public int RollAngle { get; set; }

        [JsonProperty(PropertyName = "error_specific_data_1")]
        public long ErrorSpecificData1 { get; set; }

        [JsonProperty(PropertyName = "error_specific_data_2")]
        public long ErrorSpecificData2 { get; set; }

        [JsonProperty(PropertyName = "request_time")]
        public DateTime RequestTime { get; set; }

        [JsonProperty(PropertyName = "request_payload")]
        public string Payload { get; set; }
    }

    public class DeviceBackendPositionDataPoint
    {
        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        /// <summary>
        /// Kept as a string, unlike the double coordinates, so the value is passed through as
        /// received.
        /// </summary>
        [JsonProperty("hdop")]
        public string Hdop { get; set; }

        [JsonProperty("request_time")]
        public DateTime RequestTime { get; set; }
    }

    public class DeviceBackendStatusDataPoint
    {
        [JsonProperty(PropertyName = "mower_main_state")]
        public int MowerMainState { get; set; }

        [JsonProperty(PropertyName = "next_start")]
        public long NextStart { get; set; }

        [JsonProperty(PropertyName = "battery_status")]
        public int BatteryStatus { get; set; }

        /// <summary>
        /// source_for_next_start is a long here but an int in DeviceStatusDatapoint, so the same
        /// key binds to different widths in the two models.
        /// </summary>
        [JsonProperty(PropertyName = "source_for_next_start")]
        public long SourceForNextStart { get; set; }

        [JsonProperty(PropertyName = "notification_to_backend")]
        public int NotificationToBackend { get; set; }

        [JsonProperty(PropertyName = "request_time")]
        public DateTime RequestTime { get; set; }

        [JsonProperty(PropertyName = "request_payload")]
        public string Payload { get; set; }
    }
}
