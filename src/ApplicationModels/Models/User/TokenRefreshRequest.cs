/*
 * Request body carrying only the refresh token, as refresh_token.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.User
{
    public class TokenRefreshRequest
    {
        [JsonProperty(PropertyName = "refresh_token")]
        public string refreshToken { get; set; }
    }
}
