/*
 * Forgotten-password request with the corporation id, as corp_id, and an email.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.UserAuth
{
    public class PasswordForgotRequest
    {
        [JsonProperty(PropertyName = "corp_id")]
        public string corpId { get; set; }
        public string email { get; set; }

    }
}
