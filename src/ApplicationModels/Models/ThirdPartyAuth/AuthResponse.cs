/*
 * Third-party login result with user id, tokens, expire_in and authorize; expireIn is an int here,
 * while TokenRefreshResponse carries expire_in as a string.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.ThirdPartyAuth
{
    public class AuthResponse
    {
        [JsonProperty(PropertyName = "user_id")]
        public int userId { get; set; }
        [JsonProperty(PropertyName = "access_token")]
        public string accessToken { get; set; }
        [JsonProperty(PropertyName = "refresh_token")]
        public string refreshToken { get; set; }
        [JsonProperty(PropertyName = "expire_in")]
        public int expireIn { get; set; }
        public string authorize { get; set; }
    }
}
