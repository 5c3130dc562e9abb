/*
 * Newtonsoft.Json model of a device record: identity, activation and online state, login details,
 * MCU and firmware models and versions, ownership and region ids, creator, tags and groups.
 * Attributed properties map snake_case keys, while unattributed ones such as mac, sn and domain
 * bind by name. creatorType is read into the CreatorType enum from the imported XLinkRestfulEnum.
 */
namespace ApplicationModels.Models.Device
{
    using Newtonsoft.Json;
    using static XLinkHttpModels.XLinkRestfulEnum;

    public class DeviceResponse
    {
        /// <summary>
        /// id is an int, while DeviceInfo and DeviceGeographyResponse carry device_id as a string.
        /// </summary>
        public int id { get; set; }

        public string mac { get; set; }

        public string name { get; set; }

        [JsonProperty(PropertyName = "is_active")]
        public bool isActive { get; set; }

        /// <summary>
        /// Dates such as active_date, last_login and create_time stay as strings rather than
        /// DateTime, so their format is passed through unparsed.
        /// </summary>
        [JsonProperty(PropertyName = "active_date")]
        public string activeDate { get; set; }

        [JsonProperty(PropertyName = "is_online")]
        public bool isOnline { get; set; }

        [JsonProperty(PropertyName = "last_login")]
        public string lastLogin { get; set; }

        [JsonProperty(PropertyName = "last_login_ip")]
        public string lastLoginIp { get; set; }

        [JsonProperty(PropertyName = "mcu_mod")]
        public string mcuMod { get; set; }

        [JsonProperty(PropertyName = "mcu_version")]
        public int mcuVersion { get; set; }

        [JsonProperty(PropertyName = "firmware_mod")]
        public string firmwareMod { get; set; }

        [JsonProperty(PropertyName = "firmware_version")]
        public int firmwareVersion { get; set; }

        [JsonProperty(PropertyName = "corp_id")]
        public string corpId { get; set; }

        [JsonProperty(PropertyName = "product_id")]
        public string productId { get; set; }

        [JsonProperty(PropertyName = "region_id")]
        public string regionId { get; set; }

        public string sn { get; set; }

        public string domain { get; set; }

        [JsonProperty(PropertyName = "create_time")]
        public string createTime { get; set; }

        [JsonProperty(PropertyName = "creator_id")]
        public string creatorId { get; set; }

        [JsonProperty(PropertyName = "creator_type")]
        public CreatorType creatorType { get; set; }


        /// <summary>
        /// tags and groups are arrays that remain null when the JSON omits them.
        /// </summary>
        public string[] tags { get; set; }

        [JsonProperty(PropertyName = "dealer_scope")]
        public string dealerScope { get; set; }

        [JsonProperty(PropertyName = "heavy_buyer")]
        public string heavyBuyer { get; set; }

        public string[] groups { get; set; }

    }
}
