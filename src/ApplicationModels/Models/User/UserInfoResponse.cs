/*
 * User profile as returned by the service, with a nested Setting that lists message subscriptions
 * by type and notification switches. Most fields bind by their property names, while attributes
 * map snake_case names such as corp_id, region_id and passwd_inited. The status and source fields
 * use XLinkRestfulEnum types, so their wire values follow how those enums serialize.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.User
{
    public class UserInfoResponse
    {
        public int id { set; get; }
        [JsonProperty(PropertyName = "corp_id")]
        public string corpId { set; get; }
        public string phone { set; get; }
        public string email { set; get; }
        public string nickname { set; get; }
        [JsonProperty(PropertyName = "create_date")]
        public string createDate { set; get; }
        public UserStatus status { set; get; }
        public UserSource source { set; get; }
        [JsonProperty(PropertyName = "region_id")]
        public int regionId { set; get; }
        /// <summary>
        /// Bound to the JSON key is_vaild exactly as spelled here; changing the attribute changes
        /// which key fills isValid.
        /// </summary>
        [JsonProperty(PropertyName = "is_vaild")]
        public bool isValid { set; get; }
        public List<string> tags { set; get; }
        public string avatar { set; get; }
        [JsonProperty(PropertyName = "qq_open_id")]
        public string qqOpenId { set; get; }
        [JsonProperty(PropertyName = "wx_open_id")]
        public string wxOpenId { set; get; }
        [JsonProperty(PropertyName = "wb_open_id")]
        public string wbOpenId { set; get; }
        [JsonProperty(PropertyName = "other_open_id")]
        public string otherOpenId { set; get; }
        public string country { set; get; }
        public string province { set; get; }
        public string city { set; get; }
        public int gender { set; get; }
        /// <summary>
        /// Filled from passwd_inited, whose name differs from the C# name, so search by the JSON
        /// key when matching payloads.
        /// </summary>
        [JsonProperty(PropertyName = "passwd_inited")]
        public bool pwdInitialized { set; get; }
        public int age { set; get; }
        public Setting setting { set; get; }
        [JsonProperty(PropertyName = "authorize_code")]
        public string authorizeCode { set; get; }
        public string account { set; get; }
    }

    public class Setting
    {
        /// <summary>
        /// Both lists bind from the singular keys message and message_inform, though their C# names
        /// are plural.
        /// </summary>
        [JsonProperty(PropertyName = "message")]
        public List<Message> messages { set; get; }
        [JsonProperty(PropertyName = "message_inform")]
        public List<MessageInform> messageInforms { set; get; }

    }

    public class Message
    {
        public MessageType type { set; get; }
        public bool receive { set; get; }
    }

    public class MessageInform
    {
        public MessageInformType type { set; get; }

        public bool enable { set; get; }
    }
}
