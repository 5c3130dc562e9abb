/*
 * Builds the garden-shed list of the user's subscribed mowers and Bluetooth batteries, and keeps
 * the batteries' BLE connections alive while the page is shown. On each arrival it checks location
 * permission on Android and starts a BLE scan that a timer repeats. It then either loads the list,
 * after an app version check, or resumes paused mower items and hands a returned PIN to the mower
 * waiting for it. Scan results connect to listed batteries that are disconnected, and connection
 * and data events refresh the matching battery item through devicesDic, keyed by MAC. Leaving the
 * page pauses mowers, unhooks the BLE events and stops scanning.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Timers;
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.DependencyServices;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Models;
using ApplicationModels.Models.Device;
using ApplicationModels.Models.Device_BLE;
using ApplicationModels.Translation;
using ObreNex.Constants;
using ObreNex.Enums;
using ObreNex.Helpers;
using ObreNex.Repository;
using ObreNex.ViewDTO;
using ObreNex.ViewModels.Generic.Infrastructure;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;
using static ObreNex.ViewDTO.CellDeviceItem;
using static ObreNex.ViewDTO.DeviceItem;
using Device = Xamarin.Forms.Device;
using BleAgent;
using Xamarin.Essentials;
using static BleAgent.BLEDeviceOperator;
using BleAgent.Command.ReadCommand;
using BleAgent.Command;
using ObreNex.ViewDTO.BleDeviceItem;
using nexus.protocols.ble.scan;
using BleAgent.Models;
using Acr.UserDialogs;

namespace ObreNex.ViewModels
{
    public class ConnectedDevicesViewModel : ViewModels.Generic.BaseViewModel, INavigationAware
    {
        /// <summary>
        /// Repeating rescan timer; StartScanTimer creates it when it is null, and StopScanTimer
        /// closes it and sets it back to null.
        /// </summary>
        private System.Timers.Timer scanTimer;
        /// <summary>
        /// Timer period in milliseconds: every 15 s a fresh 12 s scan (ScanTime) starts, which
        /// leaves about 3 s between one scan's end and the next start.
        /// </summary>
        private readonly int TimerTriggeredTime = 15000;
        private readonly int ScanTime = 12000;
        /// <summary>
        /// Gate checked by ScanResultCallBack; StopScan clears it so results that arrive after a
        /// stop are ignored.
        /// </summary>
        private bool allowScanCallbackFlag = false;
        ObservableCollection<CellDeviceItem> _deviceList;
        IDeviceService _deviceService;
        IBleDeviceService _bleDeviceService;
        private readonly ISubscribeDataPointService _subscribeDataPointService;
        private readonly IUserRepository _userRepository;
        private readonly IBrandDesign _branding;
        private readonly IApplicationService _appService;
        private readonly IBleBatteryRepository _bleBatteryRepository;
        private readonly IMowerFotaService _mowerFotaService;
        private readonly IBleToolsService _bleToolsService;

        private bool _hasDevices;
        private bool _hasNotDevices;
        /// <summary>
        /// Static, so it is shared by every instance of this view model in the process; it is set
        /// only after a check that found no mandatory update.
        /// </summary>
        private static bool _checkedVersion;

        /// <summary>
        /// Battery items keyed by the MAC the backend returns; RefreshBleItem looks items up here,
        /// so a lookup only succeeds when the BLE wrapper reports the same address text.
        /// </summary>
        public Dictionary<string, BleDeviceItem> devicesDic = new Dictionary<string, BleDeviceItem>();
        /// <summary>
        /// Mower waiting for a PIN from the popup; while it is non-null a popup request is pending,
        /// see OnEnterPinCodePage and ResumePinCode.
        /// </summary>
        private DeviceItem _selectedPinCodeDevice;
        private ImageSource _gardenShedImage;
        private string _versionInfo;
        private IMowerStateRepository _mowerStateRepository;
        private readonly IEnvironmentStorage _environmentStorage;
        public ConnectedDevicesViewModel(
            INavigationService navigationService,
            IDeviceService deviceService,
            ISubscribeDataPointService subscribeDataPointService,
            IUserRepository userRepository,
            IBrandDesign branding,
            IPairDeviceService pairDeviceService,
            IApplicationService appService,
            IMowerStateRepository mowerStateRepository,
            IEnvironmentStorage environmentStorage,
            IBleDeviceService bleDeviceService,
            IBleBatteryRepository bleBatteryRepository,
            IMowerFotaService mowerFotaService,
            IBleToolsService bleToolsService
        ) : base(navigationService)
        {
            PageTitle = AppLanguage.MyGardenShed;
            _deviceService = deviceService;
            _subscribeDataPointService = subscribeDataPointService;
            _userRepository = userRepository;
            _branding = branding;
            _appService = appService;
            _mowerStateRepository = mowerStateRepository;
            _environmentStorage = environmentStorage;
            _navigationService = navigationService;
            _bleBatteryRepository = bleBatteryRepository;
            _mowerFotaService = mowerFotaService;
            BackgroundColor = _branding.BackgroundColor;
            GardenShedImage = _branding.GardenShedImageSource;
            _bleDeviceService = bleDeviceService;
            _bleToolsService = bleToolsService;

            AddDeviceCommand = new DelegateCommand(() => NavigateAsync("DeviceOptionPage"));

            // The wrapper is initialised only while its isInit flag is unset, so later instances
            // do not subscribe to adapter state changes again.
            InitBLEWrapper();
            // On logout, scanning stops first, which also disables the scan callback, then BLE
            // resources are released and the shared device registry is emptied.
            MessagingCenter.Subscribe<LogoutPageViewModel>(this, LogoutPageViewModel.STOP_SCAN, (sender) =>
            {
                StopScan();

                BLEWrapper.GetInstance().ReleaseResource();

                DeviceManager.GetInstance().RemoveAllDevice();
            });
        }

        public ImageSource GardenShedImage { get => _gardenShedImage; set => SetProperty(ref _gardenShedImage, value); }
        public string VersionInfo { get => _versionInfo; set => SetProperty(ref _versionInfo, value); }

        public DelegateCommand AddDeviceCommand { get; private set; }

        public ObservableCollection<CellDeviceItem> DeviceList
        {
            get => _deviceList;

            set
            {
                SetProperty(ref _deviceList, value);
            }
        }

        public bool HasDevices { get => _hasDevices; set => SetProperty(ref _hasDevices, value); }
        public bool HasNotDevices { get => _hasNotDevices; set => SetProperty(ref _hasNotDevices, value); }

        public Color BackgroundColor { get; set; }

        public bool IsDeveloper { get; set; }

        private async void InitView()
        {
            // Until a check completes without a forced update, each parameterless arrival re-runs
            // CheckVersion; when a mandatory update navigates away, the list is not loaded.
            if (!_checkedVersion)
            {
                bool updated = await CheckVersion();
                if (!updated)
                {
                    _checkedVersion = true;

                    GetConnectedDevices();
                }
            }
            else
                GetConnectedDevices();
        }

        /// <summary>
        /// Returns true only when the server demands an upgrade and the page navigates to the
        /// mandatory update page. An optional upgrade shows a warning dialog but returns false, so
        /// the list still loads. A null answer or any exception also returns false.
        /// </summary>
        private async Task<bool> CheckVersion()
        {
            try
            {
                // The version of the assembly containing App is what gets sent for comparison.
                Version version = System.Reflection.Assembly.GetAssembly(typeof(App)).GetName().Version;
                LatestAppInfoDto info = await _appService.GetUpdateAppInfoAsync(version);
                if (info == null) return false;

                if (info.MustUpgrade)
                {
                    NavigationParameters parameters = new NavigationParameters();
                    parameters.Add("MustUpdateApp", true);
                    parameters.Add("Version", info.Version);
                    NavigateAsync(PageNames.MustUpdateAppPage, parameters);
                    return true;
                }
                else if (info.HasUpgrade && !info.MustUpgrade)
                {
                    // When the offered version is null, an empty string fills the message
                    // placeholder.
                    var verStr = string.Empty;
                    if (info.Version != null) verStr = info.Version.ToString();
                    string header = AppLanguage.ApplicationTitle;
                    string sub = string.Format(AppLanguage.CanUpdateApp, verStr);
                    Device.BeginInvokeOnMainThread(async () => await PopupDialogHelper.ShowModal(_navigationService, header, sub, DialogType.Warning));
                }
                return false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// Rebuilds DeviceList from the server's subscription list under a loading overlay. A
        /// Warning result means no devices, and errors show a connection dialog. Otherwise mowers
        /// become DeviceItem and batteries become BleDeviceItem, matched by the current
        /// environment's product ids. Devices with any other product id are skipped.
        /// </summary>
        public async void GetConnectedDevices()
        {
            try
            {
                using (UserDialogs.Instance.Loading())
                {
                    List<CellDeviceItem> devices = new List<CellDeviceItem>();

                    // Old entries are cleared before the fetch, so the no-device and error
                    // branches both finish with an empty DeviceList.
                    devicesDic.Clear();
                    CleanupOldList();
                    var res = await _deviceService.GetUserSubscribeDevices(_userRepository.Uid);
                    if (res.Type == ResultType.Warning) // No devices
                    {
                        HasNotDevices = true;
                        HasDevices = false;
                    }
                    else if (res.Errors.Any())
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, AppLanguage.ConnectionProblems, DialogType.Error);
                        });
                    }
                    else
                    {
                        HasNotDevices = false;
                        HasDevices = true;

                        // Counter for unnamed mowers: the first gets the plain default name, later
                        // ones get a suffix, e.g. three unnamed mowers give the default name, then
                        // "(1)", then "(2)" appended.
                        int unknownNameCount = 0;

                        // Starts a background load of identify codes; the list is built without
                        // waiting for it.
                        GetBatteryDfuIdentifyCodes();

                        string productIdMower = _environmentStorage.Get(_userRepository.CurrentEnvironment)?.ProductIdRoboticLawnMower1;
                        string productIdBattery = _environmentStorage.Get(_userRepository.CurrentEnvironment)?.ProductIdBluetooth;

                        for (int i = 0; i < res.Data.list.Count; i++)
                        {
                            ApplicationModels.Models.Device.Device device = res.Data.list[i];

                            if (device.productId == productIdMower)
                            {
                                string name = device.name;
                                if (string.IsNullOrEmpty(name))
                                {
                                    if (unknownNameCount == 0)
                                        name = AppLanguage.Tellavio;
                                    else
                                    {

                                        name = string.Format("{0} ({1})", AppLanguage.Tellavio, unknownNameCount);
                                    }

                                    unknownNameCount++;
                                }
                                DeviceItem deviceItem = new DeviceItem(name, device.sn ?? "", device.id, _deviceService, _subscribeDataPointService, _navigationService, _branding, _mowerStateRepository, _mowerFotaService, OnEnterPinCodePage);
                                devices.Add(deviceItem);
                            }
                            else if (device.productId == productIdBattery)
                            {
                                // Registering the battery with the device manager and the
                                // wrapper's address list lets later scan results for this MAC
                                // trigger a connection.
                                DeviceManager.GetInstance().AddOrUpdateDevice(new MyBatteryDevice(device));
                                BLEWrapper.GetInstance().AddDevice2Dic(device.mac);
                                BleDeviceItem deviceItem = new BleDeviceItem(_navigationService, _bleDeviceService, device, productIdBattery, ProductType.Battery, _branding, _bleBatteryRepository);
                                devices.Add(deviceItem);
                                // A second battery with the same MAC makes Add throw, which ends
                                // the rebuild in the catch block's connection-problems dialog.
                                devicesDic.Add(device.mac, deviceItem);
                                // Shows the battery's current state at once instead of waiting for
                                // a BLE event.
                                RefreshBleItem(device.mac);
                            }
                        }
                    }

                    DeviceList = new ObservableCollection<CellDeviceItem>(devices);
                }
                // Runs after the loading overlay is disposed, and prompts about Bluetooth only
                // when at least one battery was listed.
                if (devicesDic.Count > 0)
                {
                    CheckBluetoothState();
                }
            }
            catch (Exception ex)
            {
                // Any exception shows the same dialog as an error result, and DeviceList is not
                // replaced.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, AppLanguage.ConnectionProblems, DialogType.Error);
                });
            }
        }

        /// <summary>
        /// Only items of product type Mower are disposed; the cast depends on that type always
        /// being a DeviceItem.
        /// </summary>
        private void CleanupOldList()
        {
            if (DeviceList != null)
            {
                foreach (CellDeviceItem i in DeviceList)
                {
                    if (i.DeviceProductType == ProductType.Mower)
                    {
                        ((DeviceItem)i).Dispose();
                    }
                }
            }
        }

        private NavigationParameters CreateNavigationParameters(DeviceItem selectedDevice)
        {
            NavigationParameters param = new NavigationParameters();
            param.Add("DeviceItem", selectedDevice);
            return param;
        }

        /// <summary>
        /// Callback given to each mower item. The first request opens the PIN popup with the device
        /// name and, for alarm or start states, an action label. While one request is pending, any
        /// other mower immediately gets "0" instead of a second popup.
        /// </summary>
        private void OnEnterPinCodePage(DeviceItem device)
        {
            if (_selectedPinCodeDevice == null)
            {
                _selectedPinCodeDevice = device;

                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("deviceName", device.Name);
                if (device.CurrentAlarmState == PinCodeAlertState.Alarm)
                    parameters.Add("action", "Ack alarm");
                else if (device.CurrentAlarmState == PinCodeAlertState.StartMower)
                    parameters.Add("action", "Start");

                NavigateAsync("PinCodePopupPage", parameters);
            }
            else
                device.SetPinCodeAndContinue("0");
        }

        /// <summary>
        /// Passes the entered PIN to the waiting mower and frees the slot so the next request can
        /// open the popup.
        /// </summary>
        private void ResumePinCode(string pinCode)
        {
            if (_selectedPinCodeDevice != null)
            {
                _selectedPinCodeDevice.SetPinCodeAndContinue(pinCode);
                _selectedPinCodeDevice = null;
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// Pauses the mower items, detaches the BLE handlers, then stops scanning together with its
        /// timer.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            PauseDevices();
            AddOrRemoveConnDataEvent(false);
            StopScan();
        }
        /// <summary>
        /// Scanning restarts on every arrival. A PinCode parameter resumes the waiting mower,
        /// isCanceled answers it with "0", and refresh reloads the list and hooks events before
        /// returning early. Any other parameters resume the mowers, and no parameters run InitView.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            CheckPermission();
            StartScan();
            if (parameters != null && parameters.Count > 0)
            {
                if (parameters.ContainsKey("PinCode"))
                {
                    if (parameters.TryGetValue("PinCode", out string pinCode))
                    {
                        ResumePinCode(pinCode);
                    }
                }
                else if (parameters.ContainsKey("isCanceled"))
                {
                    if (_selectedPinCodeDevice != null) ResumePinCode("0");
                }
                else if (parameters.ContainsKey("refresh"))
                {
                    GetConnectedDevices();
                    AddOrRemoveConnDataEvent(true);
                    return; // Do not execute further automatic operations
                }

                ResumeDevices();
            }
            else
            {
                InitView();
            }

            AddOrRemoveConnDataEvent(true);
        }

        /// <summary>
        /// Only mower items are paused; the cast depends on the Mower type check.
        /// </summary>
        private void PauseDevices()
        {
            if (DeviceList == null) return;
            foreach (CellDeviceItem c in DeviceList)
            {
                if (c.DeviceProductType == ProductType.Mower)
                {
                    ((DeviceItem)c).Pause();
                }
            }
        }
        private void ResumeDevices()
        {
            if (DeviceList == null) return;
            foreach (CellDeviceItem c in DeviceList)
            {
                if (c.DeviceProductType == ProductType.Mower)
                {
                    ((DeviceItem)c).Resume();
                }
            }
        }

        /// <summary>
        /// Always detaches first, so repeated calls never leave a handler attached twice; passing
        /// true then attaches each handler once.
        /// </summary>
        public void AddOrRemoveConnDataEvent(bool isAddEvent)
        {
            BLEWrapper.GetInstance().ConnHandler -= ConnStateCallback;
            BLEWrapper.GetInstance().DataHandler -= DataExchangeCallback;

            if (isAddEvent)
            {
                BLEWrapper.GetInstance().ConnHandler += ConnStateCallback;
                BLEWrapper.GetInstance().DataHandler += DataExchangeCallback;
            }
        }
        /// <summary>
        /// Disconnects and successful connects clear the wrapper's scanned-device list and restart
        /// scanning so the other listed batteries can still be found; the battery item is refreshed
        /// for every progress value.
        /// </summary>
        void ConnStateCallback(MyConnectionProgress progress, string deviceAddress)
        {
            if (progress == MyConnectionProgress.Disconnected || progress == MyConnectionProgress.CentralDisconnect || progress == MyConnectionProgress.ConnectSuccessFul)
            {
                BLEWrapper.GetInstance().ClearScanedDevice();
                StartScan();
            }

            RefreshBleItem(deviceAddress);
        }

        /// <summary>
        /// Each incoming packet is parsed; the last-data 0x1f check decides whether the refresh
        /// carries that flag.
        /// </summary>
        void DataExchangeCallback(byte[] data, string deviceAddress, BleAgent.BLEDeviceOperator.CommandType type)
        {
            var readBuffer = new ReadBuffer(data);
            var readCommand = new ReadCommand(readBuffer);
            if (readCommand.IsLastData_0x1f())
            {
                RefreshBleItem(deviceAddress, true);
            }
            else
            {
                RefreshBleItem(deviceAddress);
            }
        }

        /// <summary>
        /// Reuses an existing timer, and removing the handler before adding it keeps exactly one.
        /// AutoReset makes it fire every 15 s until it is stopped.
        /// </summary>
        private void StartScanTimer()
        {
            if (scanTimer == null)
            {
                scanTimer = new System.Timers.Timer(TimerTriggeredTime);
            }
            scanTimer.Elapsed -= ScanTimerFire;
            scanTimer.Elapsed += ScanTimerFire;
            scanTimer.AutoReset = true;
            scanTimer.Enabled = true;
            scanTimer.Start();
        }
        /// <summary>
        /// The timer is closed and set to null so the next StartScanTimer builds a new one.
        /// </summary>
        private void StopScanTimer()
        {
            if (scanTimer == null) return;
            scanTimer.Elapsed -= ScanTimerFire;
            scanTimer.Stop();
            scanTimer.Close();
            scanTimer = null;
        }
        /// <summary>
        /// System.Timers raises this on a thread-pool thread; stopping first replaces any running
        /// scan with a fresh 12 s window.
        /// </summary>
        private void ScanTimerFire(object source, ElapsedEventArgs e)
        {
            BLEWrapper.GetInstance().StopScan();
            BLEWrapper.GetInstance().StartScan(false, ScanTime);
        }

        /// <summary>
        /// Handles each advertisement only while the gate is open. The address is stripped of
        /// colons and upper-cased, e.g. "aa:bb:cc:dd:ee:ff" becomes "AABBCCDDEEFF", before the
        /// wrapper lookups.
        /// </summary>
        private void ScanResultCallBack(object sender, ScanDevice device)
        {
            if (!allowScanCallbackFlag) return;
            string macAddress = device.DeviceAddress.Replace(":", "").ToUpper();

            if (BLEWrapper.GetInstance().IsDeviceDisconnect(macAddress) && BLEWrapper.GetInstance().CheckDeviceExist(macAddress)) // 设备mac在列表中而且没有连接，则发起连接
            {
                // Scanning stops before the connect; ConnStateCallback restarts it once the
                // connection succeeds or drops.
                StopScan();
                BLEWrapper.GetInstance().ConnectAsync(device.Model, macAddress);
            }
            else if (BLEWrapper.GetInstance().IsDeviceConnected(macAddress)) // 已连上，但不是我的设备，则断开
            {
                BLEWrapper.GetInstance().DisconnectSpecifyDevice(macAddress);
            }
        }

        /// <summary>
        /// Runs only when an adapter exists and the wrapper is not yet initialised; then it also
        /// watches the adapter's on/off state.
        /// </summary>
        private void InitBLEWrapper()
        {
            var adapter = App.Adapter;
            if (adapter != null && !BLEWrapper.GetInstance().isInit)
            {
                BLEWrapper.GetInstance().InitAsync(adapter);

                adapter.CurrentState.Subscribe(state =>
                {
                    // With Bluetooth off, all connections are dropped and scanning stops.
                    if (state == nexus.protocols.ble.EnabledDisabledState.Disabled)
                    {
                        BLEWrapper.GetInstance().DisconnectAllDevice(true);

                        StopScan();
                    }
                    else if (state == nexus.protocols.ble.EnabledDisabledState.Enabled)
                    {
                        // On iOS, turning Bluetooth back on replaces the shared App.Adapter with a
                        // new one from the dependency service and re-initialises the wrapper
                        // before scanning resumes.
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            App.Adapter = null;
                            adapter = null;

                            var newAdapter = (nexus.protocols.ble.IBluetoothLowEnergyAdapter)Xamarin.Forms.DependencyService.Get<IBluetoothAdapter>().GetAdapter();
                            App.Adapter = newAdapter;
                            adapter = newAdapter;
                            BLEWrapper.GetInstance().InitAsync(adapter);
                        }
                        StartScan();
                    }
                });
            }
        }

        /// <summary>
        /// Does nothing for addresses missing from devicesDic, such as addresses of devices that
        /// are not listed batteries.
        /// </summary>
        private void RefreshBleItem(string deviceAddress, bool isLastData_0x1f = false)
        {

            if (devicesDic.TryGetValue(deviceAddress, out BleDeviceItem bleDeviceItem))
            {
                bleDeviceItem.Refresh(isLastData_0x1f);
            }
        }

        /// <summary>
        /// Location permission is checked only on Android; because the method is async void,
        /// OnNavigatedTo goes on to StartScan without waiting for the result.
        /// </summary>
        private async void CheckPermission()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                await PermissionsHelper.CheckLocationPermission();
            }
        }

        /// <summary>
        /// Opens the callback gate, registers the handler, starts an immediate 12 s scan, then
        /// starts the 15 s repeat timer.
        /// </summary>
        private void StartScan()
        {
            allowScanCallbackFlag = true;
            BLEWrapper.GetInstance().AddScanCallBack(ScanResultCallBack);
            BLEWrapper.GetInstance().StartScan(false, ScanTime);
            StartScanTimer();
        }

        private void StopScan()
        {
            allowScanCallbackFlag = false;
            BLEWrapper.GetInstance().StopScan();
            BLEWrapper.GetInstance().RemoveScanCallBack(ScanResultCallBack);
            StopScanTimer();
        }

        /// <summary>
        /// Loads battery identify codes on a background task into the static
        /// BatteryIdentifyCodeHelper; when the result has no data, the helper keeps its previous
        /// values.
        /// </summary>
        private void GetBatteryDfuIdentifyCodes()
        {
            Task.Run(async () =>
            {
                Result<DeviceIdentifyCodesResponse> result = await _bleToolsService.GetBatteryIdentifyCodeList();
                DeviceIdentifyCodesResponse identifyCodes = result.Data;
                if (identifyCodes == null)
                {
                    return;
                }
                BatteryIdentifyCodeHelper.modify_date = identifyCodes.modifyDate;
                BatteryIdentifyCodeHelper.SetIdentifyCodeDic(identifyCodes.list);
            });
        }

        /// <summary>
        /// Prompts the user when the adapter is neither enabled nor enabling; with no adapter it
        /// returns without a prompt.
        /// </summary>
        private void CheckBluetoothState()
        {
            var adapter = App.Adapter;
            if (adapter == null)
            {
                return;
            }
            var status = adapter.CurrentState.Value;
            if (status != nexus.protocols.ble.EnabledDisabledState.Enabled && status != nexus.protocols.ble.EnabledDisabledState.Enabling)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleTabSettingErrorDialogHeadText, AppLanguage.BleBluetoothPrompt, DialogType.ScanWarning, AppLanguage.BleOk, null, false, DialogBtnImageSet.ImageVisibleLeft);
                });
            }
        }


    }

}
