/*
 * Share reply holding invite_code in a public field.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    public class ShareDeviceResponse
    {
        [JsonProperty(PropertyName = "invite_code")]
        public string inviteCode;
    }
}
