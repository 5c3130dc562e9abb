/*
 * Reply with one boolean flag for each of start positions 1 to 5, saying whether it is enabled.
 * The return code, time and payload come from ReturnResponseBase.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    public class GetStartPointEnabledResponse : ReturnResponseBase
    {
        [JsonProperty("enable_start_position_1")]
        public bool EnableStartPos1 { get; set; }
        [JsonProperty("enable_start_position_2")]
        public bool EnableStartPos2 { get; set; }
        [JsonProperty("enable_start_position_3")]
        public bool EnableStartPos3 { get; set; }
        [JsonProperty("enable_start_position_4")]
        public bool EnableStartPos4 { get; set; }
        [JsonProperty("enable_start_position_5")]
        public bool EnableStartPos5 { get; set; }
    }
}
