/*
 * Subscribe-by-QR-code body sending the code's text under the JSON key qrcode.
 */
using Newtonsoft.Json;
using static XLinkHttpModels.XLinkRestfulEnum;

namespace ApplicationModels.Models.Device
{
    public class QRCodeSubscribeRequest
    {
        [JsonProperty(PropertyName = "qrcode")] public string qrCode { get; set; }
    }
}
