/*
 * Reply describing start positions 1 to 5, each as three integers: a how value, a distance and a
 * how-often value, plus the inherited return fields. The numbers are passed through as received,
 * with no decoding here.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    public class GetStartPointResponse : ReturnResponseBase
    {
        [JsonProperty("start_position_1_how")]
        public int Pos1How { get; set; }
        [JsonProperty("start_position_1_distance")]
        public int Pos1Distance { get; set; }
        [JsonProperty("start_position_1_how_often")]
        public int Pos1HowOften { get; set; }
        [JsonProperty("start_position_2_how")]
        public int Pos2How { get; set; }
        [JsonProperty("start_position_2_distance")]
        public int Pos2Distance { get; set; }
        [JsonProperty("start_position_2_how_often")]
        public int Pos2HowOften { get; set; }
        [JsonProperty("start_position_3_how")]
        public int Pos3How { get; set; }
        [JsonProperty("start_position_3_distance")]
        public int Pos3Distance { get; set; }
        [JsonProperty("start_position_3_how_often")]
        public int Pos3HowOften { get; set; }
        /// <summary>
        /// From position 4 on, the declaration order of the three fields varies. Keys are matched
        /// by name, so this does not change what each property receives.
        /// </summary>
        [JsonProperty("start_position_4_distance")]
        public int Pos4Distance { get; set; }
        [JsonProperty("start_position_4_how")]
        public int Pos4How { get; set; }
        [JsonProperty("start_position_5_how")]
        public int Pos5How { get; set; }
        [JsonProperty("start_position_4_how_often")]
        public int Pos4HowOften { get; set; }
        [JsonProperty("start_position_5_how_often")]
        public int Pos5HowOften { get; set; }
        /// <summary>
        /// A key absent from the reply leaves its property at 0.
        /// </summary>
        [JsonProperty("start_position_5_distance")]
        public int Pos5Distance { get; set; }
    }
}
