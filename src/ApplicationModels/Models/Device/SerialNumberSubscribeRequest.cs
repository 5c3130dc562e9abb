/*
 * Subscribe-by-serial body pairing a product_id with the device's sn, both strings.
 */
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    public class SerialNumberSubscribeRequest
    {
        [JsonProperty(PropertyName = "product_id")]
        public string Product_Id { get; set; }
        [JsonProperty(PropertyName = "sn")]
        public string Sn { get; set; }
    }
}
