/*
 * Keeps one MyBatteryDevice per MAC address in a shared dictionary, so data parsed for a device
 * accumulates in the same object. Keys are used exactly as given; BLEWrapper looks devices up by
 * colon-free uppercase address, so entries need that form to be found.
 */
using System.Collections.Generic;
using BleAgent.Models;
using nexus.protocols.ble;
using nexus.protocols.ble.gatt;
using nexus.protocols.ble.scan;

namespace BleAgent
{
    /// <summary>
    /// Save the detailed information of the device belong to the same iot tool
    /// </summary>
    public class DeviceManager
    {

        #region mInstance
        private static readonly object locker = new object();
        private static DeviceManager mInstance;
        public static DeviceManager GetInstance()
        {
            if (mInstance == null)
            {
                lock (locker)
                {
                    if (mInstance == null)
                    {
                        mInstance = new DeviceManager();
                    }
                }
            }
            return mInstance;
        }
        #endregion
        public Dictionary<string, MyBatteryDevice> devicesDic = new Dictionary<string, MyBatteryDevice>();

        public DeviceManager()
        {
        }

        /// <summary>
        /// For a repeated address, the new data is merged into the stored object through
        /// UpdateFromOtherBattery, so references held elsewhere stay current. A null MacAddress
        /// makes the dictionary throw.
        /// </summary>
        public void AddOrUpdateDevice(MyBatteryDevice device)
        {
            if (device == null)
                return;
            if (devicesDic.TryGetValue(device.MacAddress, out MyBatteryDevice value))
            {
                value. UpdateFromOtherBattery(device);
            }
            else
            {
                devicesDic.Add(device.MacAddress, device);
            }
        }

        public bool RemoveDevice(string macAddress)
        {
            if (string.IsNullOrEmpty(macAddress))
                return false;
            if (devicesDic.ContainsKey(macAddress))
            {
                return devicesDic.Remove(macAddress);
            }
            return false;
        }

        public void RemoveAllDevice()
        {
            devicesDic.Clear();
        }

        /// <summary>
        /// Returns null for null, empty or unknown addresses.
        /// </summary>
        public MyBatteryDevice GetDevice(string macAddress)
        {

            if (string.IsNullOrEmpty(macAddress))
                return null;
            if (devicesDic.TryGetValue(macAddress, out MyBatteryDevice value))
            {
                return value;
            }
            return null;
        }



    }
}
