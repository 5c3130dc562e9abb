/*
 * Reply giving a minimum and a maximum distance to the boundary wire and to guide wires 1 and 2,
 * alongside the inherited return fields.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    public class GetCorridorWidthResponse : ReturnResponseBase
    {
        /// <summary>
        /// Property names shorten the JSON keys, so search by the key string when tracing a payload
        /// field.
        /// </summary>
        [JsonProperty("min_distance_to_boundary_wire")]
        public int MinDistanceBoundaryWire { get; set; }
        [JsonProperty("max_distance_to_boundary_wire")]
        public int MaxDistanceBoundaryWire { get; set; }
        [JsonProperty("min_distance_to_guide_wire_1")]
        public int MinDistanceGuideWire1 { get; set; }
        [JsonProperty("max_distance_to_guide_wire_1")]
        public int MaxDistanceGuideWire1 { get; set; }
        [JsonProperty("min_distance_to_guide_wire_2")]
        public int MinDistanceGuideWire2 { get; set; }
        [JsonProperty("max_distance_to_guide_wire_2")]
        public int MaxDistanceGuideWire2 { get; set; }
    }
}
