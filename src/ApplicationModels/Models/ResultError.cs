/*
 * Body with a single boolean read from the JSON result field.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models
{
    public class ResultError
    {
        [JsonProperty(PropertyName = "result")]
        public bool Result { get; set; }
    }
}
