/*
 * Accept-invitation body. inviteCode is a public field, which Json.NET serializes just like a
 * property.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    public class ShareDeviceAcceptRequest
    {
        [JsonProperty(PropertyName = "invite_code")]
        public string inviteCode;
    }
}
