/*
 * Phone change request with the number, phone_zone, the verification code sent as verifycode, and
 * the password.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.User
{
    public class UserPhoneRequest
    {
        public string phone { get; set; }
        [JsonProperty(PropertyName = "phone_zone")]
        public string phoneZone { get; set; }
        [JsonProperty(PropertyName = "verifycode")]
        public string verifyCode { get; set; }
        public string password { get; set; }
    }
}
