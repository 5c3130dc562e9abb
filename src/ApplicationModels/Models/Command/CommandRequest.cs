/*
 * Command body: a collection of datapoints, each sending a string under "value" together with its
 * integer "index".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ApplicationModels.Models.Command
{
    public class CommandRequest
    {
        [JsonProperty(PropertyName = "datapoint")]
        public ICollection<CommandDatapoint> Datapoint { get; set; }
    }

    public class CommandDatapoint
    {
        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
        /// <summary>
        /// Left unset, the index is sent as 0.
        /// </summary>
        [JsonProperty(PropertyName = "index")]
        public int Index { get; set; } = 0;
    }
}
