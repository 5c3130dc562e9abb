/*
 * Negative acknowledgement with a response time and payload but no return code, as it does not
 * derive from ReturnResponseBase.
 */
using System;
using Newtonsoft.Json;

namespace ApplicationModels.Models.Device
{
    public class NegativeAckResponse
    {
        [JsonProperty("response_time")]
        public DateTime ResponseTime { get; set; }
        [JsonProperty("response_payload")]
        public string Payload { get; set; }
    }
}
