/*
 * Serves as the app-wide entry point for BLE work. One shared instance holds the adapter, a
 * BLEScanner and a dictionary of BLEDeviceOperator objects keyed by MAC address with colons
 * removed and letters uppercased. InitAsync must run first, because scanning needs the scanner and
 * connecting uses the stored adapter. Events from every operator funnel into ConnStateCallback and
 * DataExchangeCallback, which parse data into the DeviceManager model, feed the command queue and
 * re-raise the events to upper layers. When an operator reports ConnectSuccessFul, a notify
 * request and three writes are queued for that device.
 */
using System;
using nexus.core;
using nexus.protocols.ble;
using nexus.protocols.ble.scan;
using nexus.protocols.ble.gatt;
using BleAgent.Scan;
using BleAgent.Log;
using BleAgent.Command;
using BleAgent.Command.CommandQueue;
using CommandQueue = BleAgent.Command.CommandQueue;
using ReadCommand = BleAgent.Command.ReadCommand;
using WriteCommand = BleAgent.Command.WriteCommand;

using System.Threading.Tasks;
using System.Collections.Generic;
using BleAgent.Models;
using System.Linq;

namespace BleAgent
{
    public class BLEWrapper
    {
        #region mInstance
        /// <summary>
        /// Double-checked lock: later calls skip the lock, and the re-check inside it keeps
        /// concurrent first calls from creating two instances.
        /// </summary>
        private static readonly object locker = new object();
        private static BLEWrapper mInstance;
        public static BLEWrapper GetInstance()
        {
            if (mInstance == null)
            {
                lock (locker)
                {
                    if (mInstance == null)
                    {
                        mInstance = new BLEWrapper();
                    }
                }
            }
            return mInstance;
        }
        #endregion
        #region variables

        //scanner
        private BLEScanner scanner;
        //adapter
        private IBluetoothLowEnergyAdapter adapter;

        //dictionary of all the device
        public Dictionary<string, BLEDeviceOperator> DeviceDic = new Dictionary<string, BLEDeviceOperator>();
        public bool isInit = false;

        /// <summary>
        /// Handler objects shared by every operator. Reusing the same delegate lets the -= before
        /// each += remove an earlier subscription, so repeated connects do not duplicate callbacks.
        /// </summary>
        BLEScanner.ScanDeviceEventHandler scanEventHandler;
        BLEDeviceOperator.ConnEventHandler connEventHandler;
        BLEDeviceOperator.DataEventHandler dataEventHandler;

        /// <summary>
        /// Re-raised after the wrapper's own handling, so upper layers see each operator's state
        /// change with its normalized address.
        /// </summary>
        public delegate void ConnEventHandler(BLEDeviceOperator.MyConnectionProgress progress, string deviceAddress);
        public event ConnEventHandler ConnHandler;
        //add a place holder for uppper level user to register their callback/UI function pointer
        public delegate void DataEventHandler(byte[] data, string deviceAddress, BLEDeviceOperator.CommandType type);
        public event DataEventHandler DataHandler;
        #endregion
        public BLEWrapper()
        {
        }
        /// <summary>
        /// Creates a new scanner, so scan callbacks registered before this stay on the old scanner
        /// and the list of seen devices starts empty.
        /// </summary>
        public void InitAsync(IBluetoothLowEnergyAdapter adapter)
        {
            this.adapter = adapter;
            scanner = new BLEScanner();
            isInit = true;
        }
        #region Bluetooth open/close state
        /// <summary>
        /// Enables only an adapter that can be enabled and is disabled or disabling; any exception
        /// is swallowed, so a failure is not reported.
        /// </summary>
        public void EnableBluetooth(IBluetoothLowEnergyAdapter adapter)
        {
            try
            {
                if (adapter.AdapterCanBeEnabled && adapter.CurrentState.IsDisabledOrDisabling())
                {
                    adapter.EnableAdapter();
                }
            }
            catch(Exception)
            {
            }
        }
        #endregion
        #region scan function
        /// <summary>
        /// filter the repeated device
        /// </summary>
        /// <param name="scanTimeOut"></param>
        public void StartScan(bool filterRepeatDevice =true , int scanTimeOut = 15)
        {
            // Without InitAsync this does nothing. The scan starts on a thread-pool thread, and
            // results arrive through the handler set by AddScanCallBack.
            if (scanner == null) return;
            Task.Run(() => { scanner.StartScan(adapter, filterRepeatDevice, scanTimeOut); });
        }

        public void StopScan()
        {
            if (scanner == null) return;
            scanner.StopScan();
        }
        /// <summary>
        /// Clear the history device
        /// </summary>
        public void ClearScanedDevice()
        {
            if (scanner == null) return;
            scanner.ClearScanedDevice();
        }
        /// <summary>
        /// Replaces any earlier scan callback instead of adding a second one.
        /// </summary>
        public void AddScanCallBack(Action<object, ScanDevice> callback)
        {
            if (scanner == null) return;
            if (scanEventHandler == null)
            {
                scanEventHandler = new BLEScanner.ScanDeviceEventHandler(callback);
            }
            else
            {
                scanner.ScanHandler -= scanEventHandler;
                scanEventHandler = new BLEScanner.ScanDeviceEventHandler(callback);
            }
            scanner.ScanHandler += scanEventHandler;
        }

        /// <summary>
        /// Unsubscribes whichever handler is stored; the callback argument matters only when none
        /// is stored, and afterwards no scan callback remains.
        /// </summary>
        public void RemoveScanCallBack(Action<object, ScanDevice> callback)
        {
            if (scanner == null) return;
            if (scanEventHandler == null)
            {
                scanEventHandler = new BLEScanner.ScanDeviceEventHandler(callback);
            }
            scanner.ScanHandler -= scanEventHandler;
            scanEventHandler = null;
        }
        #endregion

        #region 连接
        /// <summary>
        /// Normalizes the address, e.g. "aa:bb:cc:dd:ee:ff" becomes "AABBCCDDEEFF", then registers
        /// or updates the operator and starts its connect with the default 5 s timeout. A null
        /// address does nothing, and the outcome arrives only through ConnHandler.
        /// </summary>
        public void ConnectAsync(IBlePeripheral Device, string macAddress)
        {
            if (macAddress == null) return;
            macAddress = macAddress.Replace(":", "").ToUpper();
            AddDevice2Dic(macAddress, Device);
            // Always found, because AddDevice2Dic has just added or updated this key.
            if (DeviceDic.TryGetValue(macAddress, out BLEDeviceOperator value))
            {
                if (connEventHandler == null)
                {
                    connEventHandler = new BLEDeviceOperator.ConnEventHandler(ConnStateCallback);
                }
                value.ConnHandler -= connEventHandler;
                //add connection state callback
                value.ConnHandler += connEventHandler;


                if (dataEventHandler == null)
                {
                    dataEventHandler = new BLEDeviceOperator.DataEventHandler(DataExchangeCallback);
                }
                value.DataHandler -= dataEventHandler;
                //add data callback
                value.DataHandler += dataEventHandler;

                value.ConnectAsync(adapter, Device);
            }
        }

        /// <summary>
        /// Uses the peripheral stored by an earlier connect or by AddDevice2Dic. macAddress must be
        /// non-null, and unknown addresses are ignored. If the stored Model is null, the operator
        /// reports ConnectFail.
        /// </summary>
        public void ReconnectAsync(string macAddress)
        {
            macAddress = macAddress.Replace(":", "").ToUpper();
            if (DeviceDic.TryGetValue(macAddress, out BLEDeviceOperator value))
            {
                if (connEventHandler == null)
                {
                    connEventHandler = new BLEDeviceOperator.ConnEventHandler(ConnStateCallback);
                }
                value.ConnHandler -= connEventHandler;
                value.ConnHandler += connEventHandler;


                if (dataEventHandler == null)
                {
                    dataEventHandler = new BLEDeviceOperator.DataEventHandler(DataExchangeCallback);
                }
                value.DataHandler -= dataEventHandler;
                value.DataHandler += dataEventHandler;

                value.ConnectAsync(adapter, value.Model);
            }
        }

        /// <summary>
        /// deviceAddress is the operator's Address, which is already the normalized key.
        /// NotifyAndIdConfirm is not awaited, so upper layers are notified before its service check
        /// finishes.
        /// </summary>
        private void ConnStateCallback(BLEDeviceOperator.MyConnectionProgress progress, string deviceAddress)
        {
            MyLog.ShowLine($"(BLEWrapper) Address:{deviceAddress},progress:{progress.ToString()}", false);
            //send 0x84 0x10 0x87
            NotifyAndIdConfirm(progress, deviceAddress);
            ConnHandler?.Invoke(progress, deviceAddress);
        }
        #endregion
        #region data exchange
        /// <summary>
        /// For every read, write result and notification, the bytes are parsed into the
        /// DeviceManager entry, handed to the command queue and then re-raised. GetDevice returns
        /// null for an address not registered there, and that null is passed to DataProcess. The
        /// log line uses the address before normalization.
        /// </summary>
        private void DataExchangeCallback(byte[] data, string deviceAddress, BLEDeviceOperator.CommandType type)
        {
            ReadBuffer byteBuffer = new ReadBuffer(data);
            MyLog.ShowLine($"(BLEWrapper) Address:{deviceAddress},data:{byteBuffer.CustomToString()},type:{type.ToString()}", type == BLEDeviceOperator.CommandType.Write);
            deviceAddress = deviceAddress.Replace(":", "").ToUpper();
            ReadCommand.ReadCommand command = new ReadCommand.ReadCommand(new ReadBuffer(data));
            var deviceModel = DeviceManager.GetInstance().GetDevice(deviceAddress);
            command.DataProcess(deviceModel);
            CommandQueueManager.GetInstance().ReceivedDataBack(data, type);
            DataHandler?.Invoke(data, deviceAddress, type);
        }
        #endregion
        /// <summary>
        /// Queues the write instead of sending it, so CommandQueueManager decides its order
        /// relative to other requests; an unknown address is ignored.
        /// </summary>
        public void SendData2Device(string macAddress, byte[] data, CommandQueue.CommandRequest.Type type = CommandQueue.CommandRequest.Type.Write, CommandQueue.CommandRequest.PhonePlatformType platformType = CommandQueue.CommandRequest.PhonePlatformType.iOS)
        {
            macAddress = macAddress.Replace(":", "").ToUpper();
            if (DeviceDic.TryGetValue(macAddress, out BLEDeviceOperator value))
            {
                CommandQueueManager.GetInstance().AddCommand(CommandQueue.CommandRequest.NewWriteRequest(value, data, type, platformType));
            }
        }

        /// <summary>
        /// Reads the version characteristic of the DFU service directly, without the queue; returns
        /// null for an unknown address or a failed read.
        /// </summary>
        public async Task<byte[]> ReadDeviceInfo(string macAddress)
        {
            BLEDeviceOperator m_operator;
            macAddress = macAddress.Replace(":", "").ToUpper();
            if (DeviceDic.TryGetValue(macAddress, out m_operator))
            {
                return await m_operator.Read(BLEDeviceOperator.BleDfuServiceUuid, BLEDeviceOperator.BleVersionCharUuid);
            }
            return null;
        }

        /// <summary>
        /// Queues a notification request; unknown addresses are ignored.
        /// </summary>
        public void NotifyDeviceInfo(string macAddress,CommandQueue.CommandRequest.Type type = CommandQueue.CommandRequest.Type.Notify)
        {
            macAddress = macAddress.Replace(":", "").ToUpper();
            if (DeviceDic.TryGetValue(macAddress, out BLEDeviceOperator value))
            {
                CommandQueueManager.GetInstance().AddCommand(CommandQueue.CommandRequest.NewNotifyRequest(value,type));
            }
        }

        /// <summary>
        /// Null, empty and unknown addresses all report Disconnected, so a device that was never
        /// added looks the same as a dropped one.
        /// </summary>
        public BLEDeviceOperator.MyConnectionProgress GetDeviceConnStatus(string macAddress)
        {
            if (string.IsNullOrEmpty(macAddress))
            {
                return BLEDeviceOperator.MyConnectionProgress.Disconnected;
            }
            macAddress = macAddress.Replace(":", "").ToUpper();
            if (DeviceDic.TryGetValue(macAddress, out BLEDeviceOperator value))
            {
                return value.connState;
            }
            return BLEDeviceOperator.MyConnectionProgress.Disconnected;
        }

        /// <summary>
        /// Connecting counts as neither disconnected here nor connected in IsDeviceConnected;
        /// ConnectFail also matches its aliases StatusDisconnectCompleted and CentralDisconnect.
        /// </summary>
        public bool IsDeviceDisconnect(string macAddress)
        {
            var status = GetDeviceConnStatus(macAddress);
            if (status == BLEDeviceOperator.MyConnectionProgress.ConnectFail ||
                status == BLEDeviceOperator.MyConnectionProgress.Disconnected ||
                status == BLEDeviceOperator.MyConnectionProgress.Disconnecting)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Connected is included because ConnState can move a ready link from ConnectSuccessFul
        /// back to Connected.
        /// </summary>
        public bool IsDeviceConnected(string macAddress)
        {
            var status = GetDeviceConnStatus(macAddress);
            if (status == BLEDeviceOperator.MyConnectionProgress.Connected ||
                status == BLEDeviceOperator.MyConnectionProgress.ConnectSuccessFul
                )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An existing operator keeps its state and subscriptions, and its Model is replaced only
        /// when Device is non-null; a new operator may start with a null Model.
        /// </summary>
        public void AddDevice2Dic(string macAddress, IBlePeripheral Device = null)
        {
            macAddress = macAddress.Replace(":", "").ToUpper();
            if (DeviceDic.TryGetValue(macAddress, out BLEDeviceOperator value))
            {
                if (Device != null)
                {
                    value.Model = Device;
                }

            }
            else
            {
                DeviceDic.Add(macAddress, new BLEDeviceOperator(macAddress, Device));
            }
        }
        /// <summary>
        /// Removes the entry before closing, and CloseConnection(false) raises no ConnectFail for
        /// the removed device.
        /// </summary>
        public void RemoveDeviceFromDic(string macAddress)
        {
            if (string.IsNullOrEmpty(macAddress))
            {
                return;
            }
            macAddress = macAddress.Replace(":", "").ToUpper();
            if (DeviceDic.TryGetValue(macAddress, out BLEDeviceOperator value))
            {
                DeviceDic.Remove(macAddress);
                value.CloseConnection(false);
            }
        }

        public bool CheckDeviceExist(string macAddress)
        {
            if (string.IsNullOrEmpty(macAddress))
            {
                return false;
            }
            macAddress = macAddress.Replace(":", "").ToUpper();
            return DeviceDic.ContainsKey(macAddress);
        }

        #region notify after connect established
        /// <summary>
        /// if connection is established send 0x84 0x10 0x87 command to device
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="deviceAddress"></param>
        public async void NotifyAndIdConfirm(BLEDeviceOperator.MyConnectionProgress progress, string deviceAddress)
        {
            try
            {
                // Acts only on ConnectSuccessFul, which an operator raises after a successful
                // connect.
                if (progress == BLEDeviceOperator.MyConnectionProgress.ConnectSuccessFul)
                {
                    if (DeviceDic.TryGetValue(deviceAddress, out BLEDeviceOperator m_operator))
                    {
                        // Service UUIDs are compared as strings, ignoring case, and nothing is
                        // queued when BleServiceUuid is missing. If the link has closed in the
                        // meantime, _gattServer is null and the resulting exception is logged
                        // below.
                        var services = (await m_operator._gattServer.ListAllServices()).ToList();
                        var includeNormalService = services.Any(s => BLEDeviceOperator.BleServiceUuid.Equals(s.ToString(), StringComparison.OrdinalIgnoreCase));
                        if (!includeNormalService)
                            return;
                        //open Notify, the device will push data to this host
                        CommandQueueManager.GetInstance().AddCommand(CommandQueue.CommandRequest.NewNotifyRequest(m_operator, CommandQueue.CommandRequest.Type.Notify));
                        // Requests are queued in this order: notify first, then the 0x84, 0x10 and
                        // 0x87 writes; the 0x84 and 0x87 commands are built with the device
                        // address.
                        var command84 = new WriteCommand.WriteCommand().Get0x84Command(deviceAddress).GetBytes();
                        CommandQueueManager.GetInstance().AddCommand(CommandQueue.CommandRequest.NewWriteRequest(m_operator, command84, CommandQueue.CommandRequest.Type.Write, CommandQueue.CommandRequest.PhonePlatformType.iOS));
                        var command10 = new WriteCommand.WriteCommand().Get0x10Command().GetBytes();
                        CommandQueueManager.GetInstance().AddCommand(CommandQueue.CommandRequest.NewWriteRequest(m_operator, command10, CommandQueue.CommandRequest.Type.Write, CommandQueue.CommandRequest.PhonePlatformType.iOS));
                        var command87 = new WriteCommand.WriteCommand().Get0x87Command(deviceAddress).GetBytes();
                        CommandQueueManager.GetInstance().AddCommand(CommandQueue.CommandRequest.NewWriteRequest(m_operator, command87, CommandQueue.CommandRequest.Type.Write, CommandQueue.CommandRequest.PhonePlatformType.iOS));
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.ShowLine(ex.ToString(), false);
            }
        }
        #endregion
        #region
        /// <summary>
        /// The byte from ReadBytesForce(1, 1) must equal TypeConfirm0x84, and the bytes from
        /// ReadBytesForce(2, 2), decoded with the platform default encoding, must read "OK" in any
        /// letter case.
        /// </summary>
        private bool ReceiveIdConfirmBackOK(byte[] data)
        {
            ReadBuffer buffer = new ReadBuffer(data);
            var type = buffer.ReadBytesForce(1, 1)[0];
            if (type != ReadCommand.ReadCommandBase.TypeConfirm0x84)
                return false;
            string secondPart = System.Text.Encoding.Default.GetString(buffer.ReadBytesForce(2, 2));
            if (secondPart.Equals("OK", StringComparison.OrdinalIgnoreCase))
            {
                MyLog.ShowLine("Received 0x84 OK back.", false);
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Reports ConnectFail for any known address, even one that was not connected, because
        /// CloseConnection(true) notifies before it checks the server.
        /// </summary>
        public void DisconnectSpecifyDevice(string macAddress)
        {
            if (string.IsNullOrEmpty(macAddress))
            {
                return;
            }
            macAddress = macAddress.Replace(":", "").ToUpper();
            if (DeviceDic.TryGetValue(macAddress, out BLEDeviceOperator value))
            {
                value.CloseConnection(true);
            }
        }

        /// <summary>
        /// Returns before the disconnects finish, because CloseConnection is async void; the flag
        /// decides whether each operator raises ConnectFail.
        /// </summary>
        public void DisconnectAllDevice(bool manualChangeViewDisplay)
        {
            foreach (var item in DeviceDic)
            {
                var m_operator = item.Value;
                m_operator.CloseConnection(manualChangeViewDisplay);
            }
        }

        /// <summary>
        /// Drops the adapter, the scanner and every operator without closing their connections;
        /// InitAsync is needed again before scanning or connecting.
        /// </summary>
        public void ReleaseResource()
        {
            isInit = false;
            adapter = null;
            scanner = null;
            DeviceDic.Clear();
        }


    }
}
