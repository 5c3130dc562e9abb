/*
 * Extends ReturnResponseBase with a device's group, sub-device and variant numbers, and its
 * software version split into major, minor and build ints.
 */
namespace ApplicationModels.Models.Device
{
    using global::ApplicationModels.Models;
    using Newtonsoft.Json;

    public class DeviceVersionResponse : ReturnResponseBase
    {
        [JsonProperty(PropertyName = "device_group_no")]
        public int DeviceGroupNo { get; set; }

        /// <summary>
        /// Bound from sub_device_no, so the property name differs from the key.
        /// </summary>
        [JsonProperty(PropertyName = "sub_device_no")]
        public int SubDeviceGroupNo { get; set; }

        [JsonProperty(PropertyName = "variant_no")]
        public int VariantNo { get; set; }

        [JsonProperty(PropertyName = "major_part_of_sw_version")]
        public int Major { get; set; }

        [JsonProperty(PropertyName = "minor_part_of_sw_version")]
        public int Minor { get; set; }

        [JsonProperty(PropertyName = "build_no")]
        public int Build { get; set; }
    }
}
