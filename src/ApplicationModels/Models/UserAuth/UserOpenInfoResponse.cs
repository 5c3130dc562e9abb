/*
 * Public user profile giving the user id from user_id, with nickname and avatar under their own
 * names.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.UserAuth
{
    public class UserOpenInfoResponse
    {
        [JsonProperty(PropertyName = "user_id")]
        public int userId { get; set; }
        public string nickname { get; set; }
        public string avatar { get; set; }
    }
}
