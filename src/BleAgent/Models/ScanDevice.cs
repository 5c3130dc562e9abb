using BleAgent.Scan;
using nexus.protocols.ble.scan;

namespace BleAgent.Models
{
    /// <summary>
    /// A device found by a scan: the peripheral and its address
    /// </summary>
    public class ScanDevice
    {
        public IBlePeripheral Model { get; }

        public string DeviceAddress { get; }

        public ScanDevice(IBlePeripheral peripheral)
        {
            Model = peripheral;
            // Worked out once at construction; it is null when the peripheral has no address.
            DeviceAddress = GetDeviceAddress(peripheral);
        }

        public static string GetDeviceAddress(IBlePeripheral peripheral)
        {
            return ScanUtils.GetDeviceAddress(peripheral);
        }
    }
}
