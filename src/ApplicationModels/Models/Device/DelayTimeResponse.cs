/*
 * Extends ReturnResponseBase with one integer read from the delay_time_boundary_wire JSON key.
 */
namespace ApplicationModels.Models.Device
{
    using global::ApplicationModels.Models;
    using Newtonsoft.Json;

    public class DelayTimeResponse : ReturnResponseBase
    {
        [JsonProperty("delay_time_boundary_wire")]
        public int DelayTime { get; set; }
    }
}
