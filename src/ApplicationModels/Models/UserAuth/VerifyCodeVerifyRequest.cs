/*
 * Verify-code check request with the corporation id, phone and phone_zone, and the code under the
 * JSON name verifycode.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.UserAuth
{
    public class VerifyCodeVerifyRequest
    {
        [JsonProperty(PropertyName = "corp_id")]
        public string corpId { get; set; }
        public string phone { get; set; }
        [JsonProperty(PropertyName = "phone_zone")]
        public string phoneZone { get; set; }
        public string verifycode { get; set; }
    }
}
