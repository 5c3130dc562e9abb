/*
 * Drives the firmware upgrade screen for one BLE battery device. On arrival, OnNavigatedTo looks
 * up the device by the "macAddress" parameter and fills the display strings. Unless it is
 * returning from a result popup, it then checks connectivity and asks the device service whether
 * newer firmware exists, turning IsCanDFU on only when it does. DFUpgradeComm downloads the
 * firmware on a background task, subscribes to the per-device DfuServiceInitiator callbacks and
 * starts the transfer under a one-shot timeout. Success or failure ends in a popup tagged
 * DFU_SUCCESS_SIGN or DFU_FAIL_SIGN, and that tag decides where navigation goes when this page is
 * shown again.
 */
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Models.Device_BLE;
using ApplicationModels.Translation;
using Acr.UserDialogs;
using BleAgent;
using BleAgent.DFU;
using BleAgent.Log;
using BleAgent.Models;
using ObreNex.Enums;
using ObreNex.Helpers;
using ObreNex.ViewDTO.BleDeviceItem;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Timer = System.Timers.Timer;

namespace ObreNex.ViewModels.Generic.Ble.Settings
{
    public class BleDFUStartPageViewModel : BaseViewModel, INavigationAware
    {
        #region -- Private fields --
        /// <summary>
        /// One-shot timeout for the whole transfer. It is null whenever no transfer is being timed;
        /// StartDfuTimer creates it and StopDfuTimer discards it.
        /// </summary>
        private Timer dfuTimer;
        /// <summary>
        /// Resolved from DeviceManager in OnNavigatedTo. It stays null when no "macAddress"
        /// parameter arrived, which makes RequestUpgradeTask fail and makes the upgrade command
        /// return early.
        /// </summary>
        private MyBatteryDevice device;
        private readonly IBleDeviceService _deviceService;
        private IBrandDesign _branding;
        private readonly IUserRepository _userRepository;
        private readonly IEnvironmentStorage _environmentStorage;
        #endregion

        #region -- Public properties --
        public DelegateCommand DFUpgradeComm { get; }
        #endregion
        /// <summary>
        /// Operation tags passed to the result popups. OnNavigatedTo compares the returned
        /// "operation" parameter against them to choose the next navigation step.
        /// </summary>
        private readonly string DFU_SUCCESS_SIGN = "DFUSuccess";
        private readonly string DFU_FAIL_SIGN = "DFU_Fail";
        /// <summary>
        /// Upper bound for a transfer in milliseconds: 3 × 60 × 1000 = 180000.
        /// </summary>
        private readonly int MAX_DFU_TIME = 3 * 60 * 1000; //3min

        /// <summary>
        /// Initializes a new instance of the <see cref="BleDFUStartPageViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">An INavigationService instance.</param>
        public BleDFUStartPageViewModel(INavigationService navigationService,
            IBrandDesign branding,
            IBleDeviceService deviceService,
            IUserRepository userRepository,
            IEnvironmentStorage environmentStorage) : base(navigationService)
        {
            _deviceService = deviceService;
            _userRepository = userRepository;
            _environmentStorage = environmentStorage;
            _branding = branding;

            DFUpgradeComm = new DelegateCommand(DeviceFirmwareUpgradeComm);
        }
        #region -- Bindable properties --

        private ImageSource _bleBatteryImg;
        /// <summary>
        /// Battery image.
        /// </summary>
        public ImageSource BleBatteryImg
        {
            get => _bleBatteryImg;
            set => SetProperty(ref _bleBatteryImg, value);
        }

        private string remoteTargetVersion;
        /// <summary>
        /// Remote target version string
        /// </summary>
        public string RemoteTargetVersion
        {
            get => remoteTargetVersion;
            set => SetProperty(ref remoteTargetVersion, value);
        }

        private string deviceName;
        /// <summary>
        /// Device name
        /// </summary>
        public string DeviceName
        {
            get => deviceName;
            set => SetProperty(ref deviceName, value);
        }

        private string deviceCurrentVersion;
        /// <summary>
        /// Current device firmware version string.
        /// </summary>
        public string DeviceCurrentVersion
        {
            get => deviceCurrentVersion;
            set => SetProperty(ref deviceCurrentVersion, value);
        }

        private double upGradeProgressValue = 0;
        public double UpgradeProgressValue
        {
            get => upGradeProgressValue;
            set => SetProperty(ref upGradeProgressValue, value);
        }

        /// <summary>
        /// Turned on only when the server's target version is newer than the device's, and turned
        /// off when the version check fails.
        /// </summary>
        private bool isCanDFU = false;
        /// <summary>
        /// Can DFU.
        /// </summary>
        public bool IsCanDFU
        {
            get => isCanDFU;
            set => SetProperty(ref isCanDFU, value);
        }

        /// <summary>
        /// Download address of the newer firmware. It is assigned only when RequestUpgradeTask
        /// finds a higher target version, and it is rewritten to the current environment's server
        /// before downloading.
        /// </summary>
        private string TargetVersionUrl { get; set; }
        #endregion

        #region -- Private helpers --

        /// <summary>
        /// Gate before the version check. Without internet access it shows an error popup tagged
        /// DFU_FAIL_SIGN, the tag OnNavigatedTo uses to go back. Otherwise it opens the loading
        /// indicator, which RequestUpgradeTask's outcome methods later hide.
        /// </summary>
        private void CheckDFUgradeCommEvent()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleTabSettingErrorDialogHeadText,
                    AppLanguage.ConnectionProblems, DialogType.Error, AppLanguage.BleOk, operation: DFU_FAIL_SIGN);
                });
            }
            else
            {
                UserDialogs.Instance.ShowLoading(AppLanguage.BleDFUCheck);
                // Not awaited: RequestUpgradeTask is async void, so this returns while the server
                // call is still pending.
                RequestUpgradeTask();
            }
        }

        /// <summary>
        /// Check service whether upgrade device is success.
        /// </summary>
        /// <param name="isUpToDate">it is newest version</param>
        private void CheckDFUTaskSuccess(bool isUpToDate)
        {
            // Only a newer server version enables the upgrade. In either case the loading
            // indicator opened by CheckDFUgradeCommEvent is closed.
            if (!isUpToDate)
            {
                IsCanDFU = true;
            }
            UserDialogs.Instance.Loading().Hide();
        }

        /// <summary>
        /// Check service whether upgrade device is failed.
        /// </summary>
        private void CheckDFUTaskFail()
        {
            IsCanDFU = false;
            UserDialogs.Instance.Loading().Hide();
            // The alert is tagged DFU_FAIL_SIGN through ShowAlertDialog, like every error popup on
            // this page.
            ShowAlertDialog(AppLanguage.BleDFUNetWorkErrorText);
        }

        #region -- DFU --
        //start dfu with delegates
        public void AddDfuStateAndProgressEvent(bool isAddEvent)
        {
            // Removing before adding keeps at most one subscription of each callback from this
            // view model, even when called again for the same device. Passing false detaches both
            // callbacks, so events from the shared per-MAC initiator stop reaching this page.
            if (isAddEvent)
            {
                DfuServiceInitiator.GetInstance(device.MacAddress).DfuStateHandler -= DfuStateCallback;
                DfuServiceInitiator.GetInstance(device.MacAddress).DfuStateHandler += DfuStateCallback;

                DfuServiceInitiator.GetInstance(device.MacAddress).DfuProgressHandler -= DfuProgressCallback;
                DfuServiceInitiator.GetInstance(device.MacAddress).DfuProgressHandler += DfuProgressCallback;
            }
            else
            {
                DfuServiceInitiator.GetInstance(device.MacAddress).DfuProgressHandler -= DfuProgressCallback;
                DfuServiceInitiator.GetInstance(device.MacAddress).DfuStateHandler -= DfuStateCallback;
            }
        }

        /// <summary>
        /// Runs the transfer. The work happens inside Task.Run, so the download and the initiator
        /// calls stay off the UI thread; alerts marshal back to it through ShowAlertDialog.
        /// </summary>
        private async void DeviceFirmwareUpgradeComm()
        {
            if (device == null)
            {
                MyLog.ShowLine("device is null.");
                return;
            }
            UserDialogs.Instance.ShowLoading(AppLanguage.BleDFUing);

            await Task.Run(() =>
            {
                var baseAddress = _environmentStorage.Get(_userRepository.CurrentEnvironment)?.BaseAddressApiServer;
                // Swaps a fixed host prefix in the server-supplied URL for the current
                // environment's API base address, then upgrades any remaining http scheme to
                // https.
                TargetVersionUrl = TargetVersionUrl.Replace("http://172.30.20.10", baseAddress)
                    .Replace("https://172.30.20.10", baseAddress).Replace("http://", "https://");

                Stream firmwareStream = HttpDownload(TargetVersionUrl);
                // On a failed download the timer has not started and no callbacks are attached, so
                // only the alert is needed.
                if (firmwareStream == null)
                {
                    ShowAlertDialog(AppLanguage.BleDfuFwDownloadError);
                    return;
                }

                MyLog.ShowLine("[DFU Page] Firmware Download Successful.");

                // The timer starts once the firmware is in hand, so the three-minute limit covers
                // the device transfer and not the download.
                StartDfuTimer();

                var phonePlatformType = Device.RuntimePlatform == Device.Android
                    ? BleAgent.Command.CommandQueue.CommandRequest.PhonePlatformType.Android
                    : BleAgent.Command.CommandQueue.CommandRequest.PhonePlatformType.IOS;
                DfuServiceInitiator.GetInstance(device.MacAddress).PlatFormType = phonePlatformType;

                // Callbacks are attached before the file is handed over and the transfer is
                // started, so events raised as soon as StartDfu runs reach this page.
                AddDfuStateAndProgressEvent(true);
                DfuServiceInitiator.GetInstance(device.MacAddress).SetFirmWareFile(firmwareStream);
                DfuServiceInitiator.GetInstance(device.MacAddress).StartDfu();
            });
        }

        /// <summary>
        /// Handles only the two terminal states; every other state is just logged. On finish it
        /// detaches the callbacks, stops the timeout, hides loading and shows a success popup
        /// tagged DFU_SUCCESS_SIGN. On error it does the same cleanup, calls DfuFinish(false) on
        /// the initiator and shows a failure alert; the timeout also lands here as an error.
        /// </summary>
        private void DfuStateCallback(DfuState dfuState)
        {
            MyLog.ShowLine("[DFU Page]dfuState:" + dfuState);
            switch (dfuState)
            {
                case DfuState.EntireDfuFinish:
                    AddDfuStateAndProgressEvent(false);
                    StopDfuTimer();
                    UserDialogs.Instance.Loading().Hide();

                    // The popup is posted to the main thread because this callback can arrive from
                    // the initiator or from the timer's thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                            await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleDFUUpgradeSuccessHeadText, 
                            AppLanguage.BleDFUUpgradeSuccess,
                            DialogType.Information, AppLanguage.BleOk, DFU_SUCCESS_SIGN, false);
                    });
                    break;
                case DfuState.EntireDfuError:
                    StopDfuTimer();
                    AddDfuStateAndProgressEvent(false);
                    UserDialogs.Instance.Loading().Hide();
                    DfuServiceInitiator.GetInstance(device.MacAddress).DfuFinish(false);
                    ShowAlertDialog(AppLanguage.BleDFUUpgradeFaildText);
                    break;
            }
        }


        /// <summary>
        /// Forwards the raw progress value to the bindable property with no scaling or clamping.
        /// </summary>
        private void DfuProgressCallback(double dfuProgress)
        {
            UpgradeProgressValue = dfuProgress;
        }

        /// <summary>
        /// Marshals to the main thread, hides any loading indicator and shows a warning popup
        /// tagged DFU_FAIL_SIGN.
        /// </summary>
        private void ShowAlertDialog(string msg)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                UserDialogs.Instance.Loading().Hide();
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.BleTabSettingErrorDialogHeadText,
                    msg, DialogType.ScanWarning, AppLanguage.BleOk, operation: DFU_FAIL_SIGN);
            });
        }

        #endregion

        #endregion
        /// <summary>
        /// Leaving the page detaches the callbacks and cancels the timeout, so the timer cannot
        /// report an error after the page is left.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            AddDfuStateAndProgressEvent(false);
            StopDfuTimer();
        }

        /// <summary>
        /// Handles two kinds of arrival: first entry with "macAddress", and a return carrying
        /// "operation" and "isCanceled". A non-canceled return tagged DFU_SUCCESS_SIGN goes back to
        /// the root, and one tagged DFU_FAIL_SIGN goes back one page. Anything else, including
        /// first entry, reruns the connectivity and version check.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("macAddress"))
            {
                var macAddress = (string)parameters["macAddress"];
                device = DeviceManager.GetInstance().GetDevice(macAddress);
                BleBatteryImg = BleDeviceItem.SetBatteryImage(device?.ModelNumber, _branding);
                DeviceName = device?.DeviceName;
                // A Battery_mcu_version of 0 is displayed as "N/A" through SetVersionString.
                DeviceCurrentVersion = SetVersionString(device?.Battery_mcu_version.ToString(), true);
            }

            if (parameters.ContainsKey("operation") && parameters.ContainsKey("isCanceled"))
            {
                if (!(bool)parameters["isCanceled"] && (string)parameters["operation"] == DFU_SUCCESS_SIGN)
                {
                    _ = await _navigationService.GoBackToRootAsync();
                }
                else if (!(bool)parameters["isCanceled"] && (string)parameters["operation"] == DFU_FAIL_SIGN)
                {
                    _ = await _navigationService.GoBackAsync();
                }
                else
                {
                    CheckDFUgradeCommEvent();
                }
            }
            else
            {
                CheckDFUgradeCommEvent();
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            // do nothing.
        }

        #region -- Public helpers --

        //only check newest version
        public async void RequestUpgradeTask()  // setting up check from device.
        {
            // Outcome routing: no device, a non-success result or any exception ends in
            // CheckDFUTaskFail. Success with no data, or a target not above the device's version,
            // counts as up to date. Only a strictly higher target stores its URL and enables the
            // upgrade. Example: device 5 with target 7 enables it; target 5 or 4 does not.
            if (device == null)
            {
                MyLog.ShowLine("device is null.");
                CheckDFUTaskFail();
                return;
            }

            try
            {
                // The device's long identify code is shortened before it is sent with the server
                // check.
                var identify = BatteryIdentifyCodeHelper.GetShortIcFromLongIc(device.DfuIdentify);
                var resultData = await _deviceService.GetUpgradeCheckAsync(
                    device.Battery_mcu_version, 2, identify, device.DeviceID.ToString());

                if (resultData.Type == ResultType.Success)
                {
                    if (resultData.Data == null)  // there is no target version 
                    {
                        CheckDFUTaskSuccess(isUpToDate: true);
                        return;
                    }
                    var targetVersion = resultData.Data.target_version;
                    // The target version is displayed even when it is not newer than the device's.
                    RemoteTargetVersion = SetVersionString(targetVersion.ToString(), false);

                    if (targetVersion > device.Battery_mcu_version) //target version is available
                    {
                        TargetVersionUrl = resultData.Data.target_version_url;
                        CheckDFUTaskSuccess(isUpToDate: false); //target version is higher
                        return;
                    }
                    CheckDFUTaskSuccess(isUpToDate: true); // the device has the target version or a later one
                    return;
                }
            }
            catch (Exception ex)
            {
                //ignored
            }

            CheckDFUTaskFail();
        }


        //For DFU.
        public Stream HttpDownload(string url)
        {
            try
            {
                // Blocking request. It returns the open response stream, which the caller hands to
                // the initiator, or null after logging any exception, such as a network failure or
                // an HTTP error status.
                var request = WebRequest.Create(url) as System.Net.HttpWebRequest;
                var response = request.GetResponse() as HttpWebResponse;
                return response.GetResponseStream();
            }
            catch (Exception e)
            {
                MyLog.ShowLine(e.ToString());
                return null;
            }
        }

        private string SetVersionString(string version, bool isDeviceLocalVersion)
        {
            // Prefixes the localized current-version or target-version label, and "0" becomes
            // "N/A". Example: ("0", true) gives the current-version label followed by "N/A";
            // ("12", false) gives the target label followed by "12".
            if (version == "0") version = "N/A";
            if (isDeviceLocalVersion)
            {
                return AppLanguage.BleDFUCurrentVersionText + version;
            }
            return AppLanguage.BleDFUTargetVersionText + version;
        }


        #endregion

        #region -- Timer part --

        private void StartDfuTimer()
        {
            // Reuses an existing timer or creates one of 180000 ms. AutoReset false makes it fire
            // once, and removing the handler before adding it keeps repeated starts from attaching
            // it twice.
            if (dfuTimer == null)
            {
                dfuTimer = new Timer(MAX_DFU_TIME);
            }
            dfuTimer.Elapsed -= DFUMaxTimerFire;
            dfuTimer.Elapsed += DFUMaxTimerFire;
            dfuTimer.AutoReset = false;
            dfuTimer.Enabled = true;
            dfuTimer.Start();
        }

        private void StopDfuTimer()
        {
            // Detaches, stops and disposes the timer, then clears the field so the next
            // StartDfuTimer builds a fresh one. With no timer it does nothing.
            if (dfuTimer == null) return;
            dfuTimer.Elapsed -= DFUMaxTimerFire;
            dfuTimer.Stop();
            dfuTimer.Close();
            dfuTimer = null;
        }

        private void DFUMaxTimerFire(object source, ElapsedEventArgs e)
        {
            // Timeout path: a transfer with no terminal state after 180000 ms is reported exactly
            // like a device error, with the same cleanup and alert.
            MyLog.ShowLine("[DFU Page] , DFUMaxTimerFire");
            DfuStateCallback(DfuState.EntireDfuError);
        }

        #endregion
    }
}
