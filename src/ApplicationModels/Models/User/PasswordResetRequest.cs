/*
 * Password change body carrying the old and new passwords as old_password and new_password.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.User
{
    public class PasswordResetRequest
    {
        [JsonProperty(PropertyName = "old_password")]
        public string OldPassword { get; set; }
        [JsonProperty(PropertyName = "new_password")]
        public string NewPassword { get; set; }
    }
}
