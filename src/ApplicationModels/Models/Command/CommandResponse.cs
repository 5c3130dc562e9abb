/*
 * Reply to a command, holding just the integer "status" from the JSON.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Command
{
    public class CommandResponse
    {
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }
    }
}
