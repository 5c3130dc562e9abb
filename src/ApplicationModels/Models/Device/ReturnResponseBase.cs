/*
 * Base for device replies: subclasses inherit return_code, response_time and response_payload, so
 * each declares only its own keys.
 */
using System;
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    public class ReturnResponseBase
    {
        [JsonProperty("return_code")]
        public int ReturnCode { get; set; }
        [JsonProperty("response_time")]
        public DateTime ResponseTime { get; set; }
        [JsonProperty("response_payload")]
        public string ResponsePayload { get; set; }
    }
}
