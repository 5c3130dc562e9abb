/*
 * View model of the battery pairing page. While the page is shown it scans for BLE peripherals and
 * lists new ones in FoundDevices. When the user taps one, the address is registered with the BLE
 * wrapper and a connection timeout starts. The next scan result for that address stops scanning
 * and connects. On Connected, a device that DeviceManager does not know yet is added and
 * subscribed with the server. Success moves on to the connected devices page, and failure undoes
 * the registration. OnNavigatedTo and OnNavigatedFrom start and tear down the scan, the two timers
 * and the wrapper event handlers.
 */
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels;
using ApplicationModels.DataResult;
using ApplicationModels.Models.Device_BLE;
using ApplicationModels.Models.Http;
using ApplicationModels.Translation;
using BleAgent;
using static BleAgent.BLEDeviceOperator;
using BleAgent.Command.WriteCommand;
using BleAgent.Interface;
using BleAgent.Log;
using BleAgent.Models;
using BleAgent.Scan;
using ObreNex.Enums;
using ObreNex.Helpers;
using ObreNex.ViewModels.Generic.Ble.DataPoint;
using ObreNex.ViewModels.Generic.Ble.Models;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using nexus.protocols.ble;
using nexus.protocols.ble.scan;
using Xamarin.Forms;
using Timer = System.Timers.Timer;

namespace ObreNex.ViewModels.Generic.Ble.Pairing
{
    public class BatteryPairingPageViewModel : BaseViewModel, INavigationAware
    {
        Timer scanTimer;
        Timer connTimer;
        /// <summary>
        /// Connection timeout: 30000 ms, so ConnTimerFire gives up 30 s after a tap.
        /// </summary>
        private const int ConnectTime = 30000; //mill second
        /// <summary>
        /// Interval of the repeating scan timer. Each tick adds one to ScanTimes.
        /// </summary>
        private readonly int TimerTriggeredTime = 7000;
        /// <summary>
        /// Scan duration in milliseconds, passed to BLEWrapper.StartScan.
        /// </summary>
        private readonly int ScanTime = 5000;
        /// <summary>
        /// Gate for ScanedCallBack. StartScan sets it and StopScan clears it, so results arriving
        /// after a stop are ignored.
        /// </summary>
        private bool allowScanCallbackFlag = false;
        private int ScanTimes = 0;
        /// <summary>
        /// At 7000 ms per tick, 90 ticks is 630 s, or 10.5 minutes, before the no-device check in
        /// ScanTimerFire applies.
        /// </summary>
        private readonly int ScanMaxTimes = 90;
        /// <summary>
        /// The tapped address in normalized form. ConnTimerFire uses it to remove the entry from
        /// the wrapper on timeout.
        /// </summary>
        private string ConnectingDeviceAddress = null;

        private ObservableCollection<DeviceModel> _foundDevices;
        private bool _isListVisible;

        public ImageSource BlePulseImage { get; }
        public ImageSource BleIconImage { get; }
        public ImageSource BleBatteryAddImage { get; }

        private readonly IBleDeviceService _BleDeviceService;
        private readonly IUserRepository _userRepository;
        private readonly IEnvironmentStorage _environmentStorage;

        public ObservableCollection<DeviceModel> FoundDevices
        {
            get => _foundDevices;
            set
            {
                SetProperty(ref _foundDevices, value);
                // Replacing the collection re-evaluates IsListVisible. Adding items does not,
                // which is why ScanedCallBack calls CheckListIsVisible itself.
                CheckListIsVisible();
            }
        }

        public DelegateCommand<String> ItemBtnSelectedCommand { get; }

        public bool IsListVisible
        {
            get => _isListVisible;
            set => SetProperty(ref _isListVisible, value);
        }

        public Color BackgroundColorFoot { get; set; }

        /// <summary>
        /// Loads branding images, wires the item command, stores the services and initializes the
        /// shared BLE wrapper. It then starts the Android location permission check without
        /// awaiting it, since CheckPermission is async void.
        /// </summary>
        public BatteryPairingPageViewModel(
            INavigationService navigationService,
            IBrandDesign branding,
            IBleDeviceService bleDeviceService,
            IUserRepository userRepository,
            IEnvironmentStorage environmentStorage) : base(navigationService)
        {
            PageTitle = AppLanguage.BleBatteries;
            BlePulseImage = branding.BlePairingPulseCirclImageSource;
            BleIconImage = ImageSource.FromFile("bluetooth_icon.png");
            BleBatteryAddImage = branding.BleDeviceItemFootIcon;
            BackgroundColorFoot = branding.BackgroundColor;

            FoundDevices = new ObservableCollection<DeviceModel>();

            ItemBtnSelectedCommand = new DelegateCommand<string>(ItemButtenClick);

            _BleDeviceService = bleDeviceService;
            _userRepository = userRepository;
            _environmentStorage = environmentStorage;
            InitBLEWrapper();


            CheckPermission();
        }

        private void InitBLEWrapper()
        {
            IBluetoothLowEnergyAdapter ble = App.Adapter;
            // With no adapter the wrapper is left uninitialized, and CheckPermission and
            // CheckBluetoothState return early for the same reason.
            if (ble != null)
            {
                if (!BleAgent.BLEWrapper.GetInstance().isInit)
                {
                    // The isInit check keeps a later page instance from calling InitAsync again
                    // once the singleton reports it is initialized. The call is not awaited.
                    BleAgent.BLEWrapper.GetInstance().InitAsync(ble);
                }
            }

        }

        private async void CheckPermission()
        {
            if (App.Adapter == null)
            {
                return;
            }

            // Location permission is checked only on Android, where BLE scanning needs it. A
            // refusal only shows a warning and does not stop the scan.
            if (Device.RuntimePlatform == Device.Android)
            {
                bool permissionResult = await PermissionsHelper.CheckLocationPermission();
                if (!permissionResult)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.TellavioChooseMethodWarning,
                             AppLanguage.PermissionLocationObtainError, DialogType.Warning, AppLanguage.BleOk);
                    });
                }
            }

        }

        private void CheckBluetoothState()
        {
            if (App.Adapter == null)
            {
                return;
            }

            // Enabling counts as switched on, so the warning is not shown while the radio is still
            // turning on.
            EnabledDisabledState btState = App.Adapter.CurrentState.Value;
            if (btState != EnabledDisabledState.Enabling && btState != EnabledDisabledState.Enabled)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleTabSettingErrorDialogHeadText,
                              AppLanguage.BleBluetoothPrompt, DialogType.ScanWarning, AppLanguage.BleOk);
                });
            }
        }

        private void ItemButtenClick(string address)
        {
            UserDialogs.Instance.ShowLoading(AppLanguage.BleConnecting);

            // Addresses are normalized by removing colons and upper-casing, so "aa:bb:cc:dd:ee:ff"
            // becomes "AABBCCDDEEFF". This is the same form ScanedCallBack uses for its wrapper
            // lookups.
            ConnectingDeviceAddress = address.Replace(":", "").ToUpper();
            // Adds the address to the wrapper's device dictionary with no device object yet.
            // ScanedCallBack connects only to addresses the wrapper reports as both existing and
            // disconnected.
            BleAgent.BLEWrapper.GetInstance().AddDevice2Dic(address.Replace(":", "").ToUpper(), null);
            // Starts the 30 s timeout. ConnStateCallback stops it on Connected, and otherwise
            // ConnTimerFire reports failure.
            StartConnTimer();
        }

        private void ScanedCallBack(object sender, ScanDevice device)
        {
            if (!allowScanCallbackFlag)
            {
                return;
            }
            string address = device.DeviceAddress.Replace(":", "").ToUpper();
            // This is a tapped address that is not connected yet. Scanning stops before
            // ConnectAsync is called with the peripheral from this scan result.
            if (BLEWrapper.GetInstance().IsDeviceDisconnect(address)
                && BLEWrapper.GetInstance().CheckDeviceExist(address))
            {
                StopScan();
                BLEWrapper.GetInstance().ConnectAsync(device.Model, address);
            }
            else
            {
                // An address already registered with the wrapper, for example one being connected,
                // is not added to the list again.
                if (BLEWrapper.GetInstance().CheckDeviceExist(address))
                {
                    return;
                }
                else
                {
                    DeviceModel model = new DeviceModel(device.Model);
                    // Rows are matched by address, so a repeated advertisement only refreshes the
                    // stored peripheral and the list keeps one row per device.
                    foreach (DeviceModel m in FoundDevices)
                    {
                        if (m.Address.Equals(model.Address))
                        {
                            m.Model = device.Model;
                            return;
                        }
                    }
                    FoundDevices.Add(model);
                    CheckListIsVisible();
                }
            }
        }

        private void CheckListIsVisible()
        {
            if (FoundDevices.Count == 0)
            {
                IsListVisible = false;
            }
            else
                IsListVisible = true;
        }

        private void StartScanTimer()
        {
            if (scanTimer == null)
            {
                // The timer is reused if it exists and is created only after StopScanTimer has
                // closed and cleared it.
                scanTimer = new Timer(TimerTriggeredTime);
            }
            ScanTimes = 0;
            // Detaching before attaching means repeated starts never subscribe ScanTimerFire
            // twice. The tick count is reset on every start.
            scanTimer.Elapsed -= ScanTimerFire;
            scanTimer.Elapsed += ScanTimerFire;
            scanTimer.AutoReset = true;
            scanTimer.Enabled = true;
            scanTimer.Start();
        }

        private void StopScanTimer()
        {
            if (scanTimer != null)
            {
                scanTimer.Elapsed -= ScanTimerFire;
                scanTimer.Stop();
                // Close releases the timer and the field is set to null, so the next
                // StartScanTimer builds a new one.
                scanTimer.Close();
                scanTimer = null;
            }
        }

        /// <summary>
        /// Runs every 7 s on a timer thread and only counts ticks. Once ScanTimes reaches 90 with
        /// nothing found, it stops scanning and shows the no-device dialog on the main thread. If
        /// devices were found, later ticks do nothing further.
        /// </summary>
        private void ScanTimerFire(Object source, System.Timers.ElapsedEventArgs e)
        {
            MyLog.ShowLine("[Scan page,ScanTimerFire] Start Scan.");
            ScanTimes++;
            // Time out
            if (ScanTimes >= ScanMaxTimes)
            {
                if (FoundDevices.Count == 0)
                {
                    StopScan();
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleBatteryPairingPageNoFoundHeader,
                              AppLanguage.BleBatteryPairingPageNoFoundText, DialogType.ScanWarning, "OK", null, false, DialogBtnImageSet.None);
                    });
                }
            }
        }

        /// <summary>
        /// Undoes what OnNavigatedTo set up, so scan results, timers and connection events no
        /// longer reach this view model after it is left. It also adds a "refresh" key to the
        /// navigation parameters.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            UserDialogs.Instance.HideLoading();
            StopScan();
            StopConnTimer();
            AddOrRemoveConnDataEvent(false);
            parameters.Add("refresh", null);
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Coming back from a popup that was not cancelled closes this page as well and skips
            // the Bluetooth check. Any arrival without both keys counts as a fresh visit: the list
            // and the wrapper's scanned devices are cleared, events are hooked and scanning
            // starts.
            if (parameters.ContainsKey("isCanceled") && parameters.ContainsKey("Operation"))
            {
                if ((bool)parameters["isCanceled"] == false && (string)parameters["Operation"] == "popup")
                {
                    Device.BeginInvokeOnMainThread(async () => { await _navigationService.GoBackAsync(); });
                    return;
                }
            }
            else
            {
                FoundDevices.Clear();
                BLEWrapper.GetInstance().ClearScanedDevice();
                AddOrRemoveConnDataEvent(true);
                StartScan();
            }
            // Reached on a fresh visit and on a popup return that was cancelled.
            CheckBluetoothState();
        }

        #region Bluetooth
        /// <summary>
        /// Handlers are always removed first, so calling this with true never attaches them twice,
        /// and calling it with false leaves them detached.
        /// </summary>
        public void AddOrRemoveConnDataEvent(bool isAddEvent)
        {
            BleAgent.BLEWrapper.GetInstance().ConnHandler -= ConnStateCallback;
            BleAgent.BLEWrapper.GetInstance().DataHandler -= DataExchangeCallback;
            if (isAddEvent)
            {
                BleAgent.BLEWrapper.GetInstance().ConnHandler += ConnStateCallback;
                BleAgent.BLEWrapper.GetInstance().DataHandler += DataExchangeCallback;
            }
        }

        private void ConnStateCallback(MyConnectionProgress progress, string deviceAddress)
        {
            switch (progress)
            {
                // Any connection stops the timeout. For a device DeviceManager already holds, only
                // the loading dialog is hidden. A new device is registered and subscribed, and the
                // loading dialog stays up until SubscribeResult.
                case MyConnectionProgress.Connected:
                    {
                        StopConnTimer();
                        MyBatteryDevice device = BleAgent.DeviceManager.GetInstance().GetDevice(deviceAddress);
                        if (device != null)
                        {
                            MyLog.ShowLine("[Pair page] device is not null !", false);
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                            // It means that it's paired.
                        }
                        else
                        {
                            BleAgent.DeviceManager.GetInstance().AddOrUpdateDevice(new MyBatteryDevice(deviceAddress));
                            SubscribeBleDeviceAsync(deviceAddress);
                            break;
                        }
                        break;
                    }
                case MyConnectionProgress.Disconnected:
                    // A dropped connection restarts scanning, which also resets the scan timer's
                    // tick count.
                    StartScan();
                    break;
                default:
                    break;
            }
        }

        private void DataExchangeCallback(byte[] data, string deviceAddress, CommandType type)
        {
        }

        #endregion

        private void ShowConnFailAlertDialog()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleTabSettingErrorDialogHeadText,
                                                AppLanguage.BleBatteryPairingPageConnectFailToast, DialogType.ScanWarning, AppLanguage.BleOk);
            });
        }

        /// <summary>
        /// The activation code comes from WriteCommandBase.GetMD5Str using macAddress as passed and
        /// the environment's product secret key, while the server is sent the colon-free,
        /// upper-case form. If no environment entry is found, the key and product id are null.
        /// </summary>
        public async void SubscribeBleDeviceAsync(string macAddress)
        {
            int userId = _userRepository.Uid;

            string secretKey = _environmentStorage.Get(_userRepository.CurrentEnvironment)?.ProductSecretKey;

            string active_code = new WriteCommandBase().GetMD5Str(macAddress, secretKey);

            string product_id = _environmentStorage.Get(_userRepository.CurrentEnvironment)?.ProductIdBluetooth;

            Result<string> res = await _BleDeviceService.SubscribeBleDeviceAsync(userId, active_code, macAddress.Replace(":", "").ToUpper(), product_id);
            // Any result type other than Success counts as a failure.
            if (res.Type == ResultType.Success)
            {
                SubscribeResult(true, macAddress);
                return;
            }

            SubscribeResult(false, macAddress);
        }

        public void SubscribeResult(bool isOK, string macAddress)
        {
            // Hides the loading dialog shown since the tap, for both outcomes.
            UserDialogs.Instance.HideLoading();
            if (isOK == false)
            {
                // On failure the device is removed from DeviceManager and from the wrapper
                // dictionary, undoing the registrations made on connect and on tap.
                DeviceManager.GetInstance().RemoveDevice(macAddress);
                BleAgent.BLEWrapper.GetInstance().RemoveDeviceFromDic(macAddress);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleTabSettingErrorDialogHeadText,
                                                      AppLanguage.BleBatteryPairingPageSubcribeFailToast, DialogType.Error, AppLanguage.BleOk);
                });
            }
            else
                Device.BeginInvokeOnMainThread(() =>
                {
                    // On success navigation moves on to ConnectedDevicesPage, started on the main
                    // thread.
                    NavigateNewRootAsync("ConnectedDevicesPage");

                });
        }

        #region Scan
        private void StartScan()
        {
            // The flag is set and the callback registered before scanning begins, so early results
            // are not dropped.
            allowScanCallbackFlag = true;
            BleAgent.BLEWrapper.GetInstance().AddScanCallBack(ScanedCallBack);
            BleAgent.BLEWrapper.GetInstance().StartScan(false, ScanTime);
            StartScanTimer();
        }

        private void StopScan()
        {
            // The flag is cleared first, so results that arrive while the scan is stopping are
            // ignored.
            allowScanCallbackFlag = false;
            BleAgent.BLEWrapper.GetInstance().StopScan();
            BleAgent.BLEWrapper.GetInstance().RemoveScanCallBack(ScanedCallBack);
            StopScanTimer();
        }
        #endregion

        #region Connect Time Out
        private void StartConnTimer()
        {
            if (connTimer == null)
            {
                connTimer = new Timer(ConnectTime);
            }
            connTimer.Elapsed -= ConnTimerFire;
            connTimer.Elapsed += ConnTimerFire;
            // One-shot timer: it fires once, 30 s after the tap, unless StopConnTimer runs first.
            connTimer.AutoReset = false;
            connTimer.Enabled = true;
            connTimer.Start();
        }

        private void StopConnTimer()
        {
            if (connTimer != null)
            {
                connTimer.Elapsed -= ConnTimerFire;
                connTimer.Stop();
                connTimer.Close();
                connTimer = null;
            }
        }

        /// <summary>
        /// Timeout path: hides the loading dialog and removes the tapped address from the wrapper,
        /// so ScanedCallBack no longer treats it as a connection target. It then clears the stored
        /// address and shows the connection-failed dialog.
        /// </summary>
        private void ConnTimerFire(Object source, System.Timers.ElapsedEventArgs e)
        {
            BleAgent.Log.MyLog.ShowLine("[Scan page ] ConnTimerFire.");
            UserDialogs.Instance.HideLoading();
            BleAgent.BLEWrapper.GetInstance().RemoveDeviceFromDic(ConnectingDeviceAddress);
            ConnectingDeviceAddress = null;
            ShowConnFailAlertDialog();
        }
        #endregion
    }
}
