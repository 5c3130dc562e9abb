/*
 * Pairing reply carrying the return code, authentication result, PIN status and remaining block
 * time as integers, plus IMEI, IMSI and ICCID identifiers.
 */
using Newtonsoft.Json;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.Device
{
    public class PairingResponse
    {
        [JsonProperty(PropertyName = "return_code")]
        public int ReturnCode { get; set; }

        [JsonProperty(PropertyName = "auth_result")]
        public int AuthenticationResult { get; set; }

        [JsonProperty(PropertyName = "pin_code_status")]
        public int PinCodeStatus { get; set; }

        [JsonProperty(PropertyName= "remaining_block_time")]
        public int RemainingBlockTime { get; set; }

        /// <summary>
        /// The three identifiers are strings, which keeps leading zeros and allows more digits than
        /// an int can hold.
        /// </summary>
        [JsonProperty(PropertyName = "imei_number")]
        public string ImeiNumber { get; set; }

        [JsonProperty(PropertyName = "sim_imsi_number")]
        public string SimImsiNumber { get; set; }

        [JsonProperty(PropertyName = "sim_iccid_number")]
        public string SimIccidNumber { get; set; }
    }
}
