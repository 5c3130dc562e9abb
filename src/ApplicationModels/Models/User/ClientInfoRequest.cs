/*
 * Client details: language, an operating-system enum and the machine type, which is held by the
 * property machineype but sent as machine_type.
 */
using Newtonsoft.Json;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.User
{
    public class ClientInfoRequest
    {
        public string language { get; set; }
        [JsonProperty(PropertyName = "operate_system")]
        public OperateSystem operateSystem { get; set; }
        [JsonProperty(PropertyName = "machine_type")]
        public string machineype { get; set; }
    }
}
