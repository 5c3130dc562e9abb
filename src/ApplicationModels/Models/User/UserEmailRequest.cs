/*
 * Request with an email, a verification code sent as verifycode, and a password.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.User
{
    public class UserEmailRequest
    {
        public string email { get; set; }
        [JsonProperty(PropertyName = "verifycode")]
        public string verifyCode { get; set; }
        public string password { get; set; }
    }
}
