/*
 * Newtonsoft.Json model of an alert log entry. JsonProperty attributes map snake_case keys such as
 * notify_type and device_id onto camelCase properties. The unmarked properties, such as id,
 * content and tag, bind by their own names.
 */
namespace ApplicationModels.Models.Device
{
    using Newtonsoft.Json;
    using static XLinkHttpModels.XLinkRestfulEnum;


    public class AlertLog
    {
        public string id { get; set; }

        [JsonProperty(PropertyName = "notify_type")]
        public MessageType notifyType { get; set; }

        [JsonProperty(PropertyName = "device_id")]
        public int deviceId { get; set; }

        [JsonProperty(PropertyName = "product_id")]
        public string productId { get; set; }

        public string content { get; set; }

        [JsonProperty(PropertyName = "create_date")]
        public string createDate { get; set; }

        public string tag { get; set; }

        [JsonProperty(PropertyName = "is_push")]
        public bool isPush { get; set; }
    }
}
