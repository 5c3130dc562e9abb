/*
 * Wraps one BLE peripheral's GATT connection. ConnectAsync connects through a supplied adapter
 * while a watchdog timer runs, keeps the resulting server in _gattServer, and maps library
 * connection callbacks onto its own MyConnectionProgress value in connState. Every state change is
 * pushed to ConnHandler with the device address. Results of reads, characteristic and descriptor
 * writes, and notifications are pushed to DataHandler, tagged with a CommandType. Data operations
 * need a prior successful ConnectAsync: while _gattServer is null they do nothing, and they catch
 * their exceptions, so a failure produces no event.
 */
using System;
using nexus.core;
using nexus.protocols.ble;
using nexus.protocols.ble.scan;
using BleAgent;
using BleAgent.Log;
using System.Linq;
using nexus.protocols.ble.gatt;
using System.Threading.Tasks;

namespace BleAgent
{
    public class BLEDeviceOperator
    {
        public String Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
            }
        }
        public IBlePeripheral Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
            }
        }
        #region fields
        /// <summary>
        /// Raised for each state change, including the ConnectFail forced by CloseConnection(true)
        /// and by the connect timer; the address passed is Address at the moment of raising.
        /// </summary>
        public delegate void ConnEventHandler(MyConnectionProgress progress, string deviceAddress);
        public event ConnEventHandler ConnHandler;
        /// <summary>
        /// Raised with the bytes from a read, a characteristic or descriptor write, or a
        /// notification; descriptor writes are also tagged Write.
        /// </summary>
        public delegate void DataEventHandler(byte[] data, string deviceAddress, CommandType type);
        public event DataEventHandler DataHandler;

        /// <summary>
        /// Several names share a value. StatusDisconnectCompleted and CentralDisconnect both equal
        /// ConnectFail, and CONNECTED equals ConnectSuccessFul, so comparisons and switches cannot
        /// tell these names apart and ToString may print any name with that value.
        /// ConnectSuccessFul is set after ConnectToDevice succeeds and on each notification, while
        /// Connected comes from the library callbacks.
        /// </summary>
        public enum MyConnectionProgress
        {
            Disconnected,
            Disconnecting,
            Connecting,
            Connected,
            ConnectSuccessFul,
            ConnectFail,
            StatusDisconnected = Disconnected,
            StatusDisconnecting = Disconnecting,
            StatusDisconnectCompleted = ConnectFail,
            StatusConnecting = Connecting,
            StatusConnected = Connected,
            StatusServicesDiscovered = ConnectSuccessFul,
            CONNECTED = ConnectSuccessFul,
            CentralDisconnect = ConnectFail
        }
        /// <summary>
        /// Written by ConnectAsync, by both progress callbacks, by CloseConnection(true) and by
        /// each notification; ConnectAsync reads it to reject overlapping connects.
        /// </summary>
        public MyConnectionProgress connState = MyConnectionProgress.Disconnected;

        public enum CommandType
        {
            Read,
            Write,
            Nodify
        }
        //this variable is used when android bluetooth turns off and sets the device as ConnectFail state
        private bool ConnTimerFireFlag = false;
        #endregion 

        #region 字段
        private String _address;
        private BlePeripheralConnectionRequest _connection;
        private IBlePeripheral _model;
        /// <summary>
        /// Defaults for the data methods when no UUIDs are passed; every UUID string is parsed with
        /// Guid.Parse at call time.
        /// </summary>
        public const string BleServiceUuid = "6e400001-b5a3-f393-e0a9-e50d13cbbc8a";
        public const string BleWriteCharacteristicUuid = "6e400002-b5a3-f393-e0a9-e50d13cbbc8a";
        public const string BleReadCharacteristicUuid = "6e400003-b5a3-f393-e0a9-e50d13cbbc8a";
        public const string BleDfuServiceUuid = "00001530-1212-EFDE-1523-785FEABCD123";
        public const string BleControlPointCharUuid = "00001531-1212-EFDE-1523-785FEABCD123";
        public const string BlePackageCharUuid = "00001532-1212-EFDE-1523-785FEABCD123";
        public const string BleVersionCharUuid = "00001534-1212-EFDE-1523-785FEABCD123";
        public const string BleDescriptorCharUuid = "00002902-0000-1000-8000-00805F9B34FB";
        /// <summary>
        /// Set only after a successful connect and cleared by CloseConnection; every data method
        /// treats null as not connected.
        /// </summary>
        public IBleGattServerConnection _gattServer;
        #endregion
        //Constructor
        public BLEDeviceOperator(String address, IBlePeripheral model)
        {
            Address = address;
            Model = model;
        }
        //Connection Timer
        System.Timers.Timer timer;

        #region 连接
        /// <summary>
        /// async void, so callers learn the outcome only through ConnHandler. A null device, or a
        /// state of Connecting or ConnectSuccessFul, ends in CloseConnection(true). That reports
        /// ConnectFail and closes any open server, so calling this while already connected drops
        /// that connection.
        /// </summary>
        public async void ConnectAsync(IBluetoothLowEnergyAdapter adapter, IBlePeripheral Device, int timeOut = 5)
        {
            bool hasException = false;
            if (Device == null)
            {
                hasException = true;
            }
            if (connState == MyConnectionProgress.Connecting)
            {
                hasException = true;
            }
            if (connState == MyConnectionProgress.ConnectSuccessFul)
            {
                hasException = true;
            }
            if (hasException)
            {
                CloseConnection(true);
                return;
            }
            // Marking Connecting first makes a second call during the await below get rejected;
            // CloseConnection(false) drops an earlier server without reporting ConnectFail.
            connState = MyConnectionProgress.Connecting;
            CloseConnection(false);
            try
            {
                // The watchdog gets 5 s more than the library timeout, e.g. 10 s for the default
                // 5. If ConnectToDevice has not returned by then, the timer forces ConnectFail.
                StartConnTimer(timeOut + 5);
                _connection = await adapter.ConnectToDevice(Device, timeout: TimeSpan.FromSeconds(timeOut),
                                           progress: ConnProgress);
                StopConnTimer();
                // ConnectFail here means the timer or another CloseConnection(true) gave up on
                // this attempt while it was pending, so a late successful connection is
                // disconnected rather than kept.
                if (connState == MyConnectionProgress.ConnectFail)
                {
                    if (_connection.IsSuccessful())
                    {
                        await _connection.GattServer.Disconnect();
                    }
                    return;
                }
                if (_connection.IsSuccessful())
                {
                    _gattServer = _connection?.GattServer;
                    // From here on, link changes arrive through ConnState and overwrite connState.
                    _gattServer.Subscribe(new Action<ConnectionState>(ConnState));
                    connState = MyConnectionProgress.ConnectSuccessFul;
                    ConnHandler?.Invoke(MyConnectionProgress.ConnectSuccessFul, Address);
                    return;
                }
            }
            catch (ObjectDisposedException ex)
            {
            }
            catch (Exception e)
            {
            }

            // Reached after an unsuccessful connection or a caught exception; both end as
            // ConnectFail.
            StopConnTimer();
            CloseConnection(true);
        }

        /// <summary>
        /// Maps the subscribed connection state; any unmatched value becomes ConnectFail. A
        /// Connected event moves connState from ConnectSuccessFul back to Connected.
        /// </summary>
        private void ConnState(ConnectionState state)
        {
            MyConnectionProgress progress = MyConnectionProgress.Disconnected;
            switch (state)
            {
                case ConnectionState.Connected:
                    progress = MyConnectionProgress.Connected;
                    break;
                case ConnectionState.Connecting:
                    progress = MyConnectionProgress.Connecting;
                    break;
                case ConnectionState.Disconnected:
                    progress = MyConnectionProgress.Disconnected;
                    break;
                case ConnectionState.Disconnecting:
                    progress = MyConnectionProgress.Disconnecting;
                    break;
                default:
                    progress = MyConnectionProgress.ConnectFail;
                    break;
            }
            connState = progress;
            ConnHandler?.Invoke(progress, Address);
        }

        /// <summary>
        /// Reports progress while ConnectToDevice runs. After the timer fires, callbacks are
        /// dropped so they cannot overwrite the ConnectFail it set.
        /// </summary>
        private void ConnProgress(ConnectionProgress progress)
        {
            //prevent invoking this callback once again when the connection timer has already fired
            if (ConnTimerFireFlag)
            {
                return;
            }
            MyConnectionProgress connProgress = MyConnectionProgress.Disconnected;
            switch (progress)
            {
                // Busy, ConnectFail and ConnectTimeout all report Disconnected; the final
                // ConnectFail comes from ConnectAsync's failure path.
                case ConnectionProgress.Busy:
                    connProgress = MyConnectionProgress.Disconnected;
                    break;
                case ConnectionProgress.ConnectFail:
                    connProgress = MyConnectionProgress.Disconnected;
                    break;
                case ConnectionProgress.ConnectTimeout:
                    connProgress = MyConnectionProgress.Disconnected;
                    break;
                case ConnectionProgress.Disconnecting:
                    connProgress = MyConnectionProgress.Disconnecting;
                    break;
                case ConnectionProgress.Connecting:
                    connProgress = MyConnectionProgress.Connecting;
                    break;
                case ConnectionProgress.Connected:
                    connProgress = MyConnectionProgress.Connected;
                    break;
                default:
                    {
                        connProgress = MyConnectionProgress.Disconnected;
                        break;
                    }
            }
            connState = connProgress;
            ConnHandler?.Invoke(connProgress, Address);
        }

        /// <summary>
        /// async void, so the caller continues before the server is disconnected.
        /// </summary>
        public async void CloseConnection(bool manualChangeViewDisplay = false)
        {
            // The failure is reported before disconnecting, and whether or not a server exists.
            if (manualChangeViewDisplay)
            {
                connState = MyConnectionProgress.ConnectFail;
                ConnHandler?.Invoke(MyConnectionProgress.ConnectFail, Address);
            }
            if (_gattServer == null) return;
            await _gattServer.Disconnect();
            // Cleared only after the disconnect completes, so data methods called in the meantime
            // still see the old server.
            _gattServer = null;
        }
        #endregion

        #region 释放
        /// <summary>
        /// Clears only Address; later events from this instance carry a null address.
        /// </summary>
        public void Release()
        {
            Address = null;
        }
        /// <summary>
        /// CloseConnection runs without notifying and is not awaited, so Address may be cleared
        /// while the disconnect is still pending.
        /// </summary>
        public void Stop()
        {
            CloseConnection();
            Release();
        }

        #endregion
        #region 读
        /// <summary>
        /// The result arrives through DataHandler tagged Read. A missing server, a malformed UUID
        /// string or a GATT error produces no event.
        /// </summary>
        public async void ReadAsync(string serviceUuid = BleServiceUuid, string charaUuid = BleReadCharacteristicUuid)
        {
            if (_gattServer == null) return;
            try
            {
                //read, service and characterisic is from device or manual set
                byte[] result;
                result = await _gattServer.ReadCharacteristicValue(Guid.Parse(serviceUuid), Guid.Parse(charaUuid));
                DataHandler?.Invoke(result, Address, CommandType.Read);
            }
            catch (GattException ex)
            {
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Awaitable variant that returns the bytes. It returns null when not connected and when
        /// parsing or the read throws, so null does not say which case occurred.
        /// </summary>
        public async Task<byte[]> Read(string serviceUuid = BleServiceUuid, string charaUuid = BleReadCharacteristicUuid)
        {
            if (_gattServer == null) return null;
            try
            {
                //read, service and characterisic is from device or manual set
                return await _gattServer.ReadCharacteristicValue(Guid.Parse(serviceUuid), Guid.Parse(charaUuid));
            }
            catch (GattException ex)
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }
        #endregion
        #region 写

        /// <summary>
        /// Reports the bytes returned by WriteCharacteristicValue through DataHandler as Write;
        /// failures are silent.
        /// </summary>
        public async void Write(byte[] command, string serviceUuid = BleServiceUuid, string charaUuid = BleWriteCharacteristicUuid)
        {
            if (_gattServer == null) return;
            try
            {
                //write, service and characterisic is from device or manual set
                byte[] writeResult;
                writeResult = await _gattServer.WriteCharacteristicValue(Guid.Parse(serviceUuid), Guid.Parse(charaUuid), command);
                DataHandler?.Invoke(writeResult, Address, CommandType.Write);
            }
            catch (GattException ex)
            {
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
        /// <summary>
        /// By default targets the BleDescriptorCharUuid descriptor of the write characteristic; the
        /// result carries the same Write tag as a characteristic write.
        /// </summary>
        public async void WriteDescriptorValue(byte[] command, string serviceUuid = BleServiceUuid, string charaUuid = BleWriteCharacteristicUuid, string descriptorUuid = BleDescriptorCharUuid)
        {
            if (_gattServer == null) return;
            try
            {
                byte[] writeResult;
                writeResult = await _gattServer.WriteDescriptorValue(Guid.Parse(serviceUuid), Guid.Parse(charaUuid), Guid.Parse(descriptorUuid), command);
                DataHandler?.Invoke(writeResult, Address, CommandType.Write);
            }
            catch (GattException ex)
            {
            }
            catch (Exception ex)
            {
            }
        }
        #region 通知
        /// <summary>
        /// Registers ShowReceivedValues so that each value the device pushes is raised as a Nodify
        /// event; only exceptions thrown by the registration call itself are caught.
        /// </summary>
        public void Notify(string serviceUuid = BleServiceUuid, string charaUuid = BleReadCharacteristicUuid)
        {
            if (_gattServer == null) return;
            try
            {
                //open notification, service and characterisic is from device or manual set
                _gattServer.NotifyCharacteristicValue(Guid.Parse(serviceUuid), Guid.Parse(charaUuid), ShowReceivedValues,
                       null);
            }
            catch (GattException ex)
            {
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// A received notification shows the link is up, so connState returns to ConnectSuccessFul
        /// even if a state callback had changed it.
        /// </summary>
        private void ShowReceivedValues(byte[] bytes)
        {
            connState = MyConnectionProgress.ConnectSuccessFul;
            DataHandler?.Invoke(bytes, Address, CommandType.Nodify);
        }
        #endregion

        #region 设置连接超时
        /// <summary>
        /// Resets the fired flag for the new attempt. The interval is applied only when the timer
        /// is created, and StopConnTimer nulls the timer after each attempt, so the next start uses
        /// the new interval.
        /// </summary>
        private void StartConnTimer(int timerTriggeredSecond)
        {

            ConnTimerFireFlag = false;
            if (timer == null)
            {
                timer = new System.Timers.Timer(timerTriggeredSecond * 1000);
            }
            // Removing before adding keeps a single ConnTimerFire subscription if an existing
            // timer is restarted.
            timer.Elapsed -= new System.Timers.ElapsedEventHandler(ConnTimerFire);
            timer.Elapsed += new System.Timers.ElapsedEventHandler(ConnTimerFire);
            // AutoReset false makes the timer fire at most once per start.
            timer.AutoReset = false;
            timer.Enabled = true;
            timer.Start();
        }

        /// <summary>
        /// Called on each exit from ConnectAsync after ConnectToDevice returns or throws, so a
        /// finished attempt leaves no running watchdog.
        /// </summary>
        private void StopConnTimer()
        {
            if (timer == null) return;
            timer.Elapsed -= new System.Timers.ElapsedEventHandler(ConnTimerFire);
            timer.Stop();
            timer.Close();
            timer = null;

        }
        /// <summary>
        /// Runs on a System.Timers thread-pool thread. The flag makes ConnProgress ignore further
        /// progress, and the ConnectFail it reports is what ConnectAsync checks when
        /// ConnectToDevice finally returns.
        /// </summary>
        private void ConnTimerFire(object source, System.Timers.ElapsedEventArgs e)
        {
            ConnTimerFireFlag = true;
            MyLog.ShowLine("[BLEDeviceOperator] ConnTimerFire", false);
            CloseConnection(true);
        }
        #endregion

    }
}
