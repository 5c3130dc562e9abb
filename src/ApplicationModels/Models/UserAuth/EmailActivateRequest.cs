/*
 * Email activation request with the corporation id as corp_id, the verification code and the
 * email.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.UserAuth
{
    public class EmailActivateRequest
    {
        [JsonProperty(PropertyName = "corp_id")]
        public string corpId { get; set; }
        public string verifycode { get; set; }
        public string email { get; set; }
    }
}
