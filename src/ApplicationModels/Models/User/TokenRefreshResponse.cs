/*
 * Token refresh result with new access and refresh tokens; expire_in is read as a string here,
 * unlike the int in the login responses.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.User
{
    public class TokenRefreshResponse
    {
        [JsonProperty(PropertyName = "access_token")]
        public string accessToken { get; set; }
        [JsonProperty(PropertyName = "refresh_token")]
        public string refreshToken { get; set; }
        [JsonProperty(PropertyName = "expire_in")]
        public string expireIn { get; set; }
    }
}
