/*
 * Cancel body sending the invitation's code under invite_code.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    public class ShareDeviceCancelRequest
    {
        [JsonProperty(PropertyName = "invite_code")]
        public string inviteCode { get; set; }
    }
}
