/*
 * Request body that wraps a collection of DeviceCommand index-value pairs under the datapoint JSON
 * key.
 */
namespace ApplicationModels.Models.Device
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class DeviceDataPointNewRequest
    {
        [JsonProperty(PropertyName = "datapoint")]
        public ICollection<DeviceCommand> Datapoint { set; get; }
    }
}
