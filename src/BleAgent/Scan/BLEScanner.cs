/*
 * Scans for BLE advertisements and raises ScanHandler with a ScanDevice for each advertiser that
 * has an address and whose name matches one of three names, ignoring case. Addresses already seen
 * stay in mScanDeviceMacSet across scans until ClearScanedDevice, so with filtering on, a device
 * reported in an earlier scan is not reported again. Each StartScan cancels the previous scan, and
 * the scan ends after scanTimeOut seconds or on StopScan.
 */
using System;
using nexus.core;
using nexus.protocols.ble;
using System.Collections.Generic;
using nexus.protocols.ble.scan;
using System.Threading;
using BleAgent.Models;

namespace BleAgent.Scan
{
    public class BLEScanner
    {
        public delegate void ScanDeviceEventHandler(object sender, ScanDevice device);
        public event ScanDeviceEventHandler ScanHandler;

        #region fields
        private const string NameCyrarel = "cyrarel";
        private const string NameElvelin = "elvelin";
        private const string NameLanvovo = "lanvovo";

        //Only save device mac address for checking repeated data by mac address
        //Related event handler：OnScanSuccessEvent
        List<string> mScanDeviceMacSet;
        private CancellationTokenSource m_scanCancel;
        #endregion

        public async void StartScan(IBluetoothLowEnergyAdapter adapter, bool filterRepeatDevice,int scanTimeOut)
        {
            try
            {
                m_scanCancel?.Cancel();
                // The token cancels itself after scanTimeOut seconds, e.g. 15 with the wrapper's
                // default.
                m_scanCancel = new CancellationTokenSource(TimeSpan.FromSeconds(scanTimeOut));

                var scanSettings = new ScanSettings
                {
                    Mode = ScanMode.LowLatency,
                };
                await adapter.ScanForBroadcasts(scanSettings, peripheral =>
                {
                    var deviceName = peripheral.Advertisement.DeviceName;
                    if (string.IsNullOrEmpty(deviceName))
                    {
                        return;
                    }

                    if (!FilterDevice(deviceName))
                        return;
                    var deviceId = ScanDevice.GetDeviceAddress(peripheral);
                    if (StringUtils.IsNullOrEmpty(deviceId))
                    {
                        return;
                    }
                    
                    if (filterRepeatDevice)
                    {
                        foreach (var item in mScanDeviceMacSet)
                        {
                            if (deviceId.Equals(item))
                            {
                                return;
                            }
                        }
                    }
                    // Recorded even when filtering is off, so the list can then hold the same
                    // address more than once.
                    mScanDeviceMacSet.Add(deviceId);

                    var scanDevice = new ScanDevice(peripheral);

                    ScanHandler?.Invoke(this, scanDevice);
                }, m_scanCancel.Token);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

        }

        /// <summary>
        /// Does nothing before the first StartScan.
        /// </summary>
        public void StopScan()
        {
            if (m_scanCancel == null) return;
            try
            {
                m_scanCancel.Cancel();
            }
            catch (Exception ex)
            {
            }
        }
        #region helper

        /// <summary>
        /// fiter out devices whose name doesn't equals Cyrarel,Elvelin,Lanvovo
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        private bool FilterDevice(string deviceName)
        {
            // Only whole names match: "CYRAREL" passes, but "Cyrarel-01" does not.
            if (string.Equals(NameCyrarel, deviceName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else if (string.Equals(NameElvelin, deviceName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else if (string.Equals(NameLanvovo, deviceName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Clear the scaned device
        /// </summary>
        public void ClearScanedDevice()
        {
            mScanDeviceMacSet.Clear();
        }

        public BLEScanner()
        {
            mScanDeviceMacSet = new List<string>();
        }
    }
}
