/*
 * Deny body sending the invite_code plus a free-text reason under the key reason.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    public class ShareDeviceDenyRequest
    {
        [JsonProperty(PropertyName = "invite_code")]
        public string inviteCode { get; set; }

        public string reason { get; set; }
    }
}
