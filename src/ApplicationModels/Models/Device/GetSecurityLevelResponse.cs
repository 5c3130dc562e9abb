/*
 * Reply mapping "security_level" to an integer SecurityLevel, plus the inherited return fields.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    public class GetSecurityLevelResponse : ReturnResponseBase
    {
        [JsonProperty("security_level")]
        public int SecurityLevel { get; set; }
    }
}
