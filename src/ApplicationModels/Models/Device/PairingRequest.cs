/*
 * Pairing request body with a serial number, a code and a type, all strings under the keys sn,
 * code and type.
 */
using Newtonsoft.Json;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.Device
{
    public class PairingRequest
    {
        [JsonProperty(PropertyName = "sn")] public string Sn { get; set; }
        [JsonProperty(PropertyName = "code")] public string Code { get; set; }
        [JsonProperty(PropertyName = "type")] public string Type { get; set; }
    }
}
