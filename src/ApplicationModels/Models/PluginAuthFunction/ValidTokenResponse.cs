/*
 * Token validation result holding an app id, a role and a single roleId. member_id binds to roleId
 * directly. The user_id, device_id and dealer_id keys go through write-only setters that also
 * store into roleId, so whichever of these keys Newtonsoft reads last wins.
 */
namespace ApplicationModels.Models.PluginAuthFunction
{
    using static XLinkHttpModels.XLinkRestfulEnum;

    using Newtonsoft.Json;

    public class ValidTokenResponse
    {
        [JsonProperty(PropertyName = "app_id")]
        public string appId { get; set; }

        public PluginRole role { get; set; }

        // Maybe memberId or userId maybe deviceId or dealer
        // Depend on [Role]!!!
        [JsonProperty(PropertyName = "member_id")]
        public int roleId { get; set; }

        /// <summary>
        /// Has a setter only, so serializing the object writes roleId as member_id and never emits
        /// user_id, device_id or dealer_id.
        /// </summary>
        [JsonProperty(PropertyName = "user_id")]
        public int userId
        {
            set
            {
                this.roleId = value;
            }
        }

        [JsonProperty(PropertyName = "device_id")]
        public int deviceId
        {
            set
            {
                this.roleId = value;
            }
        }
        [JsonProperty(PropertyName = "dealer_id")]
        public int dealerId
        {
            set
            {
                this.roleId = value;
            }
        }
    }
}
