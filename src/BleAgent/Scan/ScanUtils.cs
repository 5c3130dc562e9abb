using System;
using nexus.protocols.ble.scan;

namespace BleAgent.Scan
{
    public static class ScanUtils
    {
        /// <summary>
        /// The peripheral's MAC address as text, "AA:BB:CC:DD:EE:FF"; null when it has none
        /// </summary>
        public static string GetDeviceAddress(IBlePeripheral peripheral)
        {
            var address = peripheral?.Address;
            if (address == null || address.Length == 0)
            {
                return null;
            }
            // Gives uppercase hex pairs in stored byte order. For example, bytes AA 0B become
            // "AA-0B" and then "AA:0B".
            return BitConverter.ToString(address).Replace("-", ":");
        }
    }
}
