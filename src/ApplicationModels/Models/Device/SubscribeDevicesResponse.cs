/*
 * Subscribed-device list with an integer version and a list of Device entries.
 */
using System.Collections.Generic;

namespace ApplicationModels.Models.Device
{
    public class SubscribeDevicesResponse
    {
        public int version { get; set; }
        public List<Device> list { get; set; }
    }
}
