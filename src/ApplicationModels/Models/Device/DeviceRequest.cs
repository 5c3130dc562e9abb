/*
 * Request body carrying a device's name and sn.
 */
namespace ApplicationModels.Models.Device
{
    public class DeviceRequest
    {
        public string name { get; set; }
        public string sn { get; set; }
    }
}
