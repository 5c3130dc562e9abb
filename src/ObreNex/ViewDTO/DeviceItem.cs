/*
 * Binds one mower to a list cell: it subscribes to two backend data points, turns each polled JSON
 * value into a main state, battery text and parked reason, and drives the two action buttons from
 * that state. Button clicks pause the data readout, send start, pause or park commands through the
 * device service, then force a fresh status read. Error and start reports can ask the owning page,
 * through a callback, to collect a PIN, and the PIN is handed back through SetPinCodeAndContinue.
 * Shown errors are stored per device so repeated polls don't repeat the same popup, and disposal
 * or finalization unsubscribes the device.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Enums;
using ApplicationModels.Models;
using ApplicationModels.Models.Device;
using ApplicationModels.Repositories;
using ApplicationModels.Translation;
using Prism.Commands;
using Prism.Navigation;
using ObreNex.Enums;
using ObreNex.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace ObreNex.ViewDTO
{
    /// <summary>
    /// Represents a Tellavio in ui.
    /// </summary>
    public class DeviceItem : CellDeviceItem, IDisposable
    {
        /// <summary>
        /// Mirrors the SourceForNextStart value of the backend status report; UpdateParkedReason
        /// casts the raw number straight to this enum, so the numeric values must stay as they are.
        /// </summary>
        private enum ParkedReason
        {
            NoSource = 0,
            MowerCharging = 1,
            WeekTimer = 2,
            MaxDayCuttingTime = 3,
            ParkedByUser = 4,
            RainSensor = 5,
            FrostSensor = 6
        }
        /// <summary>
        /// The device service sends commands and maps JSON, the subscription service owns polling
        /// for this DeviceId, and the repository persists the last error per device.
        /// </summary>
        private readonly IDeviceService _deviceService;
        private readonly ISubscribeDataPointService _subscribeDataPointService;
        private readonly IMowerStateRepository _mowerStateRepository;
        private readonly IMowerFotaService _fotaService;
        private DelegateCommand _buttonOneCommand;
        DelegateCommand _buttonTwoCommand;
        DelegateCommand _settingsCommand;
        private string _buttonOneText;
        private string _buttonTwoText;
        private string _mowerSubStatus;
        private string _mowerStatus;
        private bool _buttonTwoIsEnabled;
        private bool _buttonOneIsEnabled;
        /// <summary>
        /// Invoked on the main thread when a PIN prompt is needed; the first constructor never sets
        /// it, so every call goes through ?.Invoke.
        /// </summary>
        private readonly Action<DeviceItem> _enterPinCodeCallback;
        private ImageSource _mowerImage;
        private string _batteryStatus;
        private string _pollDateStamp;
        private bool _isWorking;
        /// <summary>
        /// Id and Unix-seconds timestamp of the most recent error report; ShowErrorPopup formats
        /// and compares these.
        /// </summary>
        private long _errorTimestamp;
        private int _errorEventId;
        /// <summary>
        /// RequestTime of the newest backend report applied so far; the status and error data
        /// points share it, so an older report of either kind can't override a newer state.
        /// </summary>
        private DateTime _statusDate;
        /// <summary>
        /// Moments the last PIN prompt was answered; HandleAlarmAck and StartByPinCode ignore
        /// triggers for 15 seconds after them, so repeated reports right after an answer don't
        /// reopen the prompt.
        /// </summary>
        private DateTime _handleErrorTimeStamp;
        private DateTime _handleStartByPinTimeStamp;
        private bool _isSettingPinCode;
        private long _previousErrorTimeStamp;
        /// <summary>
        /// Static, so it is shared by every DeviceItem: while any instance awaits a non-forced
        /// error popup, non-forced popups in all instances are skipped.
        /// </summary>
        private static bool _preventDuplicate = false;
        private string _parkedReason;
        private bool _isPerformingFota;
        private double _fotaProgress;
        private string _fotaProgressText;
        /// <summary>
        /// Last parked reason decoded; it defaults to NoSource and also decides what button one
        /// says and does in the Parked state.
        /// </summary>
        private ParkedReason _parkedReasonStatus;

        /// <summary>
        /// Written only inside SetGuiState's main-thread callback, so it changes only once that
        /// callback has run; the click handlers and the 20-second offline timer read it.
        /// </summary>
        private State CurrentStatus { get; set; }
        /// <summary>
        /// Sub state from the MowerStatus data point; BackendApi1 reports that aren't offline set
        /// it to -1, and SetGuiState shows it as text.
        /// </summary>
        private int CurrentSubState { get; set; }
        private bool IsFotaInProgress { get; set; }

        /// <summary>
        /// Separate locks so the alarm and start prompt gates each run their test-and-set of
        /// CurrentAlarmState as one step against calls from other threads.
        /// </summary>
        private object _lockAlarm = new object(); 
        private object _lockStart = new object(); 
        /// <summary>
        /// Starts at -1 so a first error is not treated as a repeat of an earlier one unless
        /// GetMowerState loads a stored id first.
        /// </summary>
        private int _previousErrorEventId = -1;

        /// <summary>
        /// Set by ChangeStateToWorking and cleared by the first data point that arrives or by the
        /// 20-second timer, whichever comes first.
        /// </summary>
        public bool IsWorking
        {
            get => _isWorking;
            set => SetProperty(ref _isWorking, value);
        }

        /// <summary>
        /// UTC time of the last accepted poll, formatted with the current culture.
        /// </summary>
        public string PollDateStamp
        {
            get => _pollDateStamp;
            set => SetProperty(ref _pollDateStamp, value);
        }

        public string ButtonOneText
        {
            get => _buttonOneText;
            set => SetProperty(ref _buttonOneText, value);
        }

        public string ButtonTwoText
        {
            get => _buttonTwoText;
            set => SetProperty(ref _buttonTwoText, value);
        }
        public string MowerStatus
        {
            get => _mowerStatus;
            set => SetProperty(ref _mowerStatus, value);
        }

        public string MowerSubStatus
        {
            get => _mowerSubStatus;
            set => SetProperty(ref _mowerSubStatus, value);
        }
        public bool ButtonOneIsEnabled
        {
            get => _buttonOneIsEnabled;
            set => SetProperty(ref _buttonOneIsEnabled, value);
        }
        public bool ButtonTwoIsEnabled
        {
            get => _buttonTwoIsEnabled;
            set => SetProperty(ref _buttonTwoIsEnabled, value);
        }
        public ImageSource MowerImage
        {
            get => _mowerImage;
            set => SetProperty(ref _mowerImage, value);
        }

        /// <summary>
        /// Holds either the battery percentage or, when the mower counts as offline, the time of
        /// its last report.
        /// </summary>
        public string BatteryStatus
        {
            get => _batteryStatus;
            set => SetProperty(ref _batteryStatus, value);
        }

        public bool IsPerformingFota
        {
            get => _isPerformingFota;
            set => SetProperty(ref _isPerformingFota, value);
        }

        public double FotaProgress
        {
            get => _fotaProgress;
            set => SetProperty(ref _fotaProgress, value);
        }

        public string FotaProgressText
        {
            get => _fotaProgressText;
            set => SetProperty(ref _fotaProgressText, value);
        }

        /// <summary>
        /// Plain auto property set once from branding, so it raises no change notification.
        /// </summary>
        public Color HeaderColor { get; set; }

        public DelegateCommand ButtonOneCommand
        {
            get => _buttonOneCommand;
            set => SetProperty(ref _buttonOneCommand, value);
        }

        public DelegateCommand ButtonTwoCommand
        {
            get => _buttonTwoCommand;
            set => SetProperty(ref _buttonTwoCommand, value);
        }

        public DelegateCommand SettingsCommand
        {
            get => _settingsCommand;
            set => SetProperty(ref _settingsCommand, value);
        }
        /// <summary>
        /// Get-only: created once in the constructor, unlike the other commands, which have
        /// notifying setters.
        /// </summary>
        public DelegateCommand RefreshCommand { get; }

        /// <summary>
        /// Builds the item without a device identity or subscription: commands and branding are
        /// wired and the state starts as Unknown, which shows TellavioGettingInfo with both buttons
        /// disabled.
        /// </summary>
        public DeviceItem(
            IDeviceService deviceService,
            ISubscribeDataPointService subscribeDataPointService,
            INavigationService navigationService,
            IBrandDesign branding,
            IMowerStateRepository mowerStateRepository,
            IMowerFotaService fotaService
            ) : base(navigationService)
        {
            _deviceService = deviceService;
            _subscribeDataPointService = subscribeDataPointService;
            _mowerStateRepository = mowerStateRepository;
            _fotaService = fotaService;

            ButtonOneCommand = new DelegateCommand(ButtonOneClick);
            ButtonTwoCommand = new DelegateCommand(ButtonTwoClick);
            SettingsCommand = new DelegateCommand(SettingsClick);
            RefreshCommand = new DelegateCommand(RefreshMowerState);
            MowerImage = branding.SmallMowerImageSource;
            HeaderColor = branding.HeaderColor;
            CurrentAlarmState = PinCodeAlertState.None;
            SetGuiState(State.Unknown);
        }
        
        /// <summary>
        /// Sets Name, Sn and DeviceId before SubscribeOnDataPoints, because the subscription and
        /// the forced reads are keyed by DeviceId; the PIN callback is assigned last.
        /// </summary>
        public DeviceItem(
            string name,
            string serialNumber,
            int deviceId,
            IDeviceService deviceService,
            ISubscribeDataPointService subscribeDataPointService,
            INavigationService navigationService,
            IBrandDesign branding,
            IMowerStateRepository mowerStateRepository,
            IMowerFotaService fotaService,
            Action<DeviceItem> onEnterPinCodePage) 
            : this (
                deviceService,
                subscribeDataPointService,
                navigationService,
                branding,
                mowerStateRepository,
                fotaService)
        {
            Name = name;
            Sn = serialNumber;
            DeviceId = deviceId;
            DeviceProductType = ProductType.Mower;

            SubscribeOnDataPoints();

            _enterPinCodeCallback = onEnterPinCodePage;
        }

        /// <summary>
        /// Unsubscribes if Dispose was never called; Dispose suppresses this finalizer, so the
        /// release then runs only from Dispose.
        /// </summary>
        ~DeviceItem()
        {
            ReleaseUnmanagedResources();
        }

        /// <summary>
        /// Marks the item as working, registers OnDataPointsPolledAsync for both backend data
        /// points and then forces an immediate read of each, so the cell fills in without waiting
        /// for the next poll cycle. Any exception is swallowed, leaving the 20-second timer to
        /// switch an unanswered item to Offline.
        /// </summary>
        private void SubscribeOnDataPoints()
        {
            try
            {
                ChangeStateToWorking();

                var indexList = new List<XlinkParameter>
                {
                    XlinkParameter.BackendApi5,
                    XlinkParameter.BackendApi1
                };

                _subscribeDataPointService.SubscribeDataPoints(DeviceId, indexList, OnDataPointsPolledAsync);

                foreach (var index in indexList)
                {
                    _subscribeDataPointService.ForceReadDataPoints(DeviceId, index);
                    _subscribeDataPointService.StartReadOut(DeviceId);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts a one-shot main-thread timer; returning false stops it after its first run. After
        /// 20 seconds, if no report has moved CurrentStatus away from Unknown or Offline, the item
        /// is shown Offline, and IsWorking is cleared either way. Each call starts its own timer,
        /// so several clicks give several overlapping timers.
        /// </summary>
        private void ChangeStateToWorking()
        {
            IsWorking = true;
            // Timer for State unknown in 20 sec
            Device.StartTimer(TimeSpan.FromSeconds(20), () =>
            {
                if (CurrentStatus == State.Unknown || CurrentStatus == State.Offline)
                {
                    SetGuiState(State.Offline);
                }

                IsWorking = false;
                return false;
            });
        }

        /// <summary>
        /// Only the BackendApi1 status point is re-read; the error point is not refreshed here.
        /// </summary>
        private void RefreshMowerState()
        {
            ChangeStateToWorking();
            _subscribeDataPointService.ForceReadDataPoints(DeviceId, XlinkParameter.BackendApi1);
        }

        /// <summary>
        /// Dispatches each polled value by its data point index. The MowerStatus point applies its
        /// main state directly, while the BackendApi1 and BackendApi5 points only change the state
        /// when their RequestTime is newer than _statusDate. Any exception, from JSON mapping or an
        /// unknown parked reason, is swallowed, so handling of that report simply stops where it
        /// occurred.
        /// </summary>
        private async void OnDataPointsPolledAsync(object sender, DataPointEventArgs e)
        {
            try
            {
                // Any report, even one that fails further down, ends the working indicator.
                IsWorking = false;

                if (e.DataPointIndex == ParameterIndexMap.GetIndexForParameter(XlinkParameter.MowerStatus))
                {
                    // parameter 80
                    var status = _deviceService.MapResponseToStatus<DeviceStatusDatapoint>(e.JsonValue);
                    PollDateStamp = DateTime.Now.ToUniversalTime().ToString(CultureInfo.CurrentCulture);
                    BatteryStatus = $"{AppLanguage.DevicePageBattery}: {status.BatteryStatus}%";
                    // The raw main-state number is cast straight to State; a number with no
                    // matching member reaches SetGuiState, whose switch has no case for it, so
                    // only the sub state text changes.
                    SetGuiState((State)status.MowerMainState);
                    // SetGuiState's main-thread callback reads CurrentSubState when it runs, not
                    // when it was queued.
                    CurrentSubState = status.MowerSubState;
                }
                else if (e.DataPointIndex == ParameterIndexMap.GetIndexForParameter(XlinkParameter.BackendApi1))
                {
                    // parameter 82
                    var status = _deviceService.MapRequestToStatus<DeviceBackendStatusDataPoint>(e.JsonValue);
                    // Reports older than 20 minutes mean offline: for a RequestTime 25 minutes
                    // before now, mowerDateTime is earlier than now minus 20 minutes, so the item
                    // shows Offline and the last report time instead of the battery.
                    var mowerDateTime = status.RequestTime.ToUniversalTime();
                    var checkDateTime = DateTime.Now.ToUniversalTime();
                    if (mowerDateTime < checkDateTime.AddMinutes(-20))
                    {
                        // Mower is offline
                        SetGuiState(State.Offline);
                        BatteryStatus = $"Last online: {status.RequestTime}";
                    }
                    else
                    {
                        if (status.NotificationToBackend == 1) // Show alarm
                            StartByPinCode();
                        if (status.NotificationToBackend == 4 || status.NotificationToBackend == 5) // Paused remotely or finished Mowing window
                        {
                            HandleAlarmAck();
                        }

                        PollDateStamp = DateTime.Now.ToUniversalTime().ToString(CultureInfo.CurrentCulture);
                        BatteryStatus = $"{AppLanguage.DevicePageBattery}: {status.BatteryStatus}%";

                        // Only a report newer than the last applied one changes the state; the
                        // parked reason is decoded first so SetGuiState's Parked case picks up the
                        // new text and button label.
                        if (_statusDate < status.RequestTime)
                        {
                            _statusDate = status.RequestTime;
                            var devState = (State) status.MowerMainState;
                            if (devState == State.Parked)
                            {
                                UpdateParkedReason(status.SourceForNextStart);
                            }
                            SetGuiState(devState);
                        }

                        // Reports from this point reset the sub state to -1; only the MowerStatus
                        // point sets a real value.
                        CurrentSubState = -1;
                    }
                }
                else if (e.DataPointIndex == ParameterIndexMap.GetIndexForParameter(XlinkParameter.BackendApi5))
                {
                    // Order matters: GetMowerState loads the error last stored for this device as
                    // the previous one, then the new error is read and SetMowerState stores it, so
                    // ShowErrorPopup compares the new error with the stored one. Example: stored
                    // id 7 at timestamp 1000 and a new report with id 7 at 1030 differ by 30
                    // seconds, under 60, so no popup appears.
                    GetMowerState();
                    var error = _deviceService.MapRequestToStatus<DeviceBackendErrorDataPoint>(e.JsonValue);
                    _errorEventId = error.EventId;
                    _errorTimestamp = error.TimeStampForError;
                    SetMowerState();
                    if (_statusDate < error.RequestTime)
                    {
                        _statusDate = error.RequestTime;
                        SetGuiState((State) error.MowerState);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads firmware update progress as a fraction; within 0.001 of 1 it counts as finished,
        /// otherwise FotaProgress and FotaProgressText are updated. In a culture such as en-US, the
        /// P format turns 0.42 into 42.00%.
        /// </summary>
        private async Task ShowFotaUpdate()
        {
            var progress = await _fotaService.GetProgressAsync(Sn);
            if (Math.Abs(progress - 1) < 0.001)
            {
                // Update done
                IsFotaInProgress = false;
            }
            else
            {
                IsFotaInProgress = true;
                FotaProgress = progress;
                FotaProgressText = string.Format("{0:P}", progress);
            }
        }

        /// <summary>
        /// Turns the raw SourceForNextStart into the text shown in place of the plain Parked
        /// status. NoSource gives an empty string, which SetGuiState treats as use the default
        /// Parked text. Values outside 0 to 6 throw; OnDataPointsPolledAsync catches that after
        /// _statusDate was already advanced, so that report changes no state.
        /// </summary>
        private void UpdateParkedReason(long statusSourceForNextStart)
        {
            _parkedReasonStatus = (ParkedReason) statusSourceForNextStart;
            switch (_parkedReasonStatus)
            {
                case ParkedReason.NoSource:
                    _parkedReason = "";
                    break;
                case ParkedReason.MowerCharging:
                    _parkedReason = AppLanguage.ParkedCharging;
                    break;
                case ParkedReason.WeekTimer:
                    _parkedReason = AppLanguage.ParkedWeekTimer;
                    break;
                case ParkedReason.MaxDayCuttingTime:
                    _parkedReason = AppLanguage.ParkedMaxDayCutting;
                    break;
                case ParkedReason.ParkedByUser:
                    _parkedReason = AppLanguage.ParkedByUser;
                    break;
                case ParkedReason.RainSensor:
                    _parkedReason = AppLanguage.ParkedRainSensor;
                    break;
                case ParkedReason.FrostSensor:
                    _parkedReason = AppLanguage.ParkedFrostSensor;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Under _lockAlarm, asks for a PIN with the Alarm purpose unless a prompt was answered
        /// less than 15 seconds ago or another prompt is still pending. The callback is posted to
        /// the main thread, so the page opens after the lock is released.
        /// </summary>
        private void HandleAlarmAck()
        {
            lock (_lockAlarm)
            {
                if (DateTime.Now < _handleErrorTimeStamp.AddSeconds(15))
                    return;

                if (CurrentAlarmState == PinCodeAlertState.None)
                {
                    CurrentAlarmState = PinCodeAlertState.Alarm;
                    _isSettingPinCode = true;
                    Device.BeginInvokeOnMainThread(() => { _enterPinCodeCallback?.Invoke(this); });
                }
            }
        }

        /// <summary>
        /// Same gate as HandleAlarmAck but for starting the mower; forceStart skips the 15-second
        /// window, which StartMower uses when a start without PIN was refused for a wrong PIN. A
        /// pending prompt still blocks it even when forced.
        /// </summary>
        private void StartByPinCode(bool forceStart = false)
        {
            lock (_lockStart)
            {
                if (!forceStart)
                {
                    if (DateTime.Now < _handleStartByPinTimeStamp.AddSeconds(15))
                        return;
                }

                if (CurrentAlarmState == PinCodeAlertState.None)
                {
                    CurrentAlarmState = PinCodeAlertState.StartMower;
                    _isSettingPinCode = true;
                    Device.BeginInvokeOnMainThread(() => { _enterPinCodeCallback?.Invoke(this); });
                }
            }
        }

        /// <summary>
        /// Completes a PIN prompt. The text "0" means no PIN was given, so no command is sent; any
        /// other value runs the action recorded in CurrentAlarmState. Either way the state returns
        /// to None and both 15-second windows restart from now, which also throttles the re-prompt
        /// AuthenticateByPin makes on a rejected PIN.
        /// </summary>
        public void SetPinCodeAndContinue(string pinCode)
        {
            _isSettingPinCode = false;
            if (pinCode != "0")
            {
                switch (CurrentAlarmState)
                {
                    case PinCodeAlertState.None:
                        break;
                    case PinCodeAlertState.Alarm:
                        AuthenticateByPin(pinCode);
                        break;
                    case PinCodeAlertState.StartMower:
                        StartMower(pinCode);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            CurrentAlarmState = PinCodeAlertState.None;
            _handleErrorTimeStamp = DateTime.Now;
            _handleStartByPinTimeStamp = DateTime.Now;
        }

        /// <summary>
        /// A PIN that doesn't parse as a 16-bit unsigned number (0 to 65535) is rejected locally
        /// with PinInWrongFormat, without calling the device. Any non-Ok result shows the wrong-PIN
        /// popup and then calls HandleAlarmAck to ask again.
        /// </summary>
        private async void AuthenticateByPin(string pinCode)
        {
            var res = ushort.TryParse(pinCode, out var pin)
                ? await _deviceService.GetAlarmSetting(DeviceId, pin)
                : new Result<bool>(ResultType.PinInWrongFormat, AppLanguage.WrongPinCode);
            
            if (res.Type != ResultType.Ok)
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error,
                    AppLanguage.WrongPinCode, DialogType.Error);
                HandleAlarmAck();
            }
        }

        /// <summary>
        /// Read-modify-write of the stored per-device record: an absent record starts fresh, and
        /// only the device id and error fields are overwritten, so other stored fields keep their
        /// values.
        /// </summary>
        private void SetMowerState()
        {
            var mowerState = _mowerStateRepository.GetCurrentStateForMower(DeviceId);
            if (mowerState == null) mowerState = new MowerStateDto();
            mowerState.DeviceId = DeviceId;
            mowerState.LastErrorEventId = _errorEventId;
            mowerState.LastErrorShownTimeStamp = _errorTimestamp;
            _mowerStateRepository.SetCurrentStateForMower(mowerState);
        }

        /// <summary>
        /// Loads the stored error as the previous one. An id of 0 or less counts as none and leaves
        /// the previous id and timestamp as they were; nothing changes when the device has no
        /// record.
        /// </summary>
        private void GetMowerState()
        {
            var mowerState = _mowerStateRepository.GetCurrentStateForMower(DeviceId);

            if (mowerState != null)
            {
                if (mowerState.LastErrorEventId > 0)
                {
                    _previousErrorEventId = mowerState.LastErrorEventId;
                    _previousErrorTimeStamp = mowerState.LastErrorShownTimeStamp;
                }

                _errorTimestamp = mowerState.LastErrorShownTimeStamp;
            }
        }

        /// <summary>
        /// Passes this item itself under the key deviceItem, so the settings page receives this
        /// same instance.
        /// </summary>
        private async void SettingsClick()
        {
            try
            {
                var navParams = new NavigationParameters {{"deviceItem", this}};
                NavigateAsync("TellavioSettingsPage", navParams);
            }
            catch (Exception ex)
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, ex.Message,
                    DialogType.Error);
            }
        }

        /// <summary>
        /// Maps the current state to the second button's action: park in most active and error
        /// states, pause while searching for the charge station, nothing when powering up, idle or
        /// parked. Unknown, Offline and AlarmState reach the default and throw; SetGuiState
        /// disables button two in those states.
        /// </summary>
        private void ButtonTwoClick()
        {
            switch (CurrentStatus)
            {
                case State.PoweringUp:
                case State.Idle:
                case State.Parked:
                    break;
                case State.Paused:
                case State.Mowing:
                case State.Leaving:
                case State.Charging:
                case State.Error:
                case State.FatalError:
                case State.RecoveryState:
                    ParkMower();
                    break;
                case State.SearchingForChargeStation:
                    PauseMower();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Chooses the first button's action from CurrentStatus. Error and FatalError force the
        /// error popup past its duplicate checks. In Parked the action follows the parked reason:
        /// parked by the user resumes with StartMower, any other reason sends a park command,
        /// matching the labels SetGuiState set. States without a case return without doing
        /// anything.
        /// </summary>
        private void ButtonOneClick()
        {
            switch (CurrentStatus)
            {
                case State.PoweringUp:
                case State.Idle:
                case State.Paused:
                case State.RecoveryState:
                    StartMower();
                    break;
                case State.Mowing:
                case State.Leaving:
                case State.SearchingForChargeStation:
                    PauseMower();
                    break;
                case State.Charging:
                    break;
                case State.Error:
                case State.FatalError:
                    ShowErrorPopup(force:true);
                    break;
                case State.Parked:
                    if (_parkedReasonStatus == ParkedReason.ParkedByUser)
                    {
                        StartMower();
                    }
                    else
                    {
                        ParkMower();
                    }
                    
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Sends a start command, with the PIN when one is given. Readout is paused for the
        /// duration and resumed in finally on every path, including the early return for a PIN that
        /// isn't a 16-bit unsigned number. A forced status read is queued before the result is
        /// examined.
        /// </summary>
        private async void StartMower(string pin = "")
        {
            try
            {
                ChangeStateToWorking();
                _subscribeDataPointService.PauseReadOut(DeviceId);

                Result<ReturnCode> res;
                if (!string.IsNullOrEmpty(pin))
                {
                    if (ushort.TryParse(pin, out var pinCode))
                    {
                        res = await _deviceService.StartMowerAsync(DeviceId, 0, pinCode);
                    }
                    else
                    {
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.TellavioStartMower, AppLanguage.RenvovioStartMowerMalformedPincode,
                            DialogType.Error);
                        return;
                    }
                }
                else
                {
                    res = await _deviceService.StartMowerAsync(DeviceId);
                }
                
                Wait();
                RefreshMowerState();

                // A WrongPin refusal of a start without PIN opens the PIN prompt at once; a
                // refusal of a supplied PIN clears the alarm state and shows an error instead of
                // prompting again.
                if (res.Data != ReturnCode.OK)
                {
                    if (res.Data == ReturnCode.WrongPin)
                    {
                        if (string.IsNullOrEmpty(pin) || pin == "0")
                        {
                            StartByPinCode(true);
                        }
                        else
                        {
                            CurrentAlarmState = PinCodeAlertState.None;
                            await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, AppLanguage.WrongPinCode,
                                DialogType.Error);
                        }
                    }
                    else
                    {
                        var errorStr = AppLanguage.TellavioStartMowerError;
                        // Error texts from the result are appended, comma-separated, straight
                        // after the base message.
                        if (res.Errors.Any())
                            errorStr += string.Join(", ", res.Errors);
                        
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, errorStr,
                            DialogType.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.TellavioStartMowerErrorStart, ex.Message,
                    DialogType.Error);
            }
            finally
            {
                _subscribeDataPointService.ResumeReadOut(DeviceId);
            }
        }

        private void Wait()
        {
        }

        /// <summary>
        /// Same sequence as ParkMower with the stop command: pause readout, send the command, force
        /// a status read and report a non-OK return code; readout resumes in finally whatever
        /// happens.
        /// </summary>
        private async void PauseMower()
        {
            try
            {
                ChangeStateToWorking();
                _subscribeDataPointService.PauseReadOut(DeviceId);
                var res = await _deviceService.StopMowerAsync(DeviceId);
                Wait();
                RefreshMowerState();
                if (res.Data != ReturnCode.OK)
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, AppLanguage.TellavioPauseMowerError,
                        DialogType.Error);
                }
            }
            catch (Exception ex)
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error + " " + AppLanguage.TellavioPause, ex.Message,
                    DialogType.Error);
            }
            finally
            {
                _subscribeDataPointService.ResumeReadOut(DeviceId);
            }
        }

        /// <summary>
        /// Sends a park command with readout paused; any exception becomes a popup titled with the
        /// park label, and readout always resumes in finally.
        /// </summary>
        private async void ParkMower()
        {
            try
            {
                ChangeStateToWorking();
                _subscribeDataPointService.PauseReadOut(DeviceId);
                var res = await _deviceService.ParkMowerAsync(DeviceId);
                Wait();
                RefreshMowerState();
                if (res.Data != ReturnCode.OK)
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, AppLanguage.TellavioParkMowerError,
                        DialogType.Error);
                }
            }
            catch (Exception ex)
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error + " " + AppLanguage.TellavioPark, ex.Message,
                    DialogType.Error);
            }
            finally
            {
                _subscribeDataPointService.ResumeReadOut(DeviceId);
            }
        }
        
        // States & statuses in the device
        private enum State
        {
            /// <summary>
            /// Values 0 to 11 are cast directly from the mower's main-state number, so they must
            /// match it; Unknown and Offline are negative, outside that reported range.
            /// </summary>
            PoweringUp = 0,
            Idle = 1,
            Parked = 2,
            Paused = 3,
            Mowing = 4,
            Leaving = 5,
            SearchingForChargeStation = 6,
            Charging = 7,
            Error = 8,
            FatalError = 9,
            RecoveryState = 10,
            AlarmState = 11,

            Unknown = -1, // For internal use
            Offline = -2  // For internal use
        }

        /// <summary>
        /// Sets the GUI state and buttons
        /// </summary>
        /// <param name="state"></param>
        private void SetGuiState(State state)
        {
            // All bound properties and CurrentStatus change inside a main-thread callback, so from
            // a background poll the update runs after this method returns. Labels are only
            // rewritten for enabled buttons; a disabled button keeps its previous text.
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (state)
                {
                    case State.Offline:
                        MowerStatus = AppLanguage.TellavioOffline;
                        ButtonOneIsEnabled = false;
                        ButtonTwoIsEnabled = false;
                        CurrentStatus = state;
                        break;
                    case State.Unknown:
                        MowerStatus = AppLanguage.TellavioGettingInfo;
                        ButtonOneIsEnabled = false;
                        ButtonTwoIsEnabled = false;
                        CurrentStatus = state;
                        break;
                    case State.Charging:
                        MowerStatus = AppLanguage.TellavioCharging;
                        ButtonOneIsEnabled = false;
                        ButtonTwoText = AppLanguage.TellavioPark;
                        ButtonTwoIsEnabled = true;
                        CurrentStatus = state;
                        break;
                    case State.Mowing:
                        MowerStatus = AppLanguage.TellavioMowing;
                        ButtonOneText = AppLanguage.TellavioPause;
                        ButtonOneIsEnabled = true;
                        ButtonTwoText = AppLanguage.TellavioPark;
                        ButtonTwoIsEnabled = true;
                        CurrentStatus = state;
                        break;
                    case State.Paused:
                        MowerStatus = AppLanguage.TellavioPaused;
                        ButtonOneText = AppLanguage.TellavioResume;
                        ButtonOneIsEnabled = true;
                        ButtonTwoText = AppLanguage.TellavioPark;
                        ButtonTwoIsEnabled = true;
                        CurrentStatus = state;
                        break;
                    case State.SearchingForChargeStation:
                        MowerStatus = AppLanguage.TellavioSearchCS;
                        ButtonOneText = AppLanguage.TellavioPause;
                        ButtonOneIsEnabled = true;
                        ButtonTwoIsEnabled = false;
                        CurrentStatus = state;
                        break;
                    case State.Error:
                        MowerStatus = AppLanguage.Error;
                        ButtonOneIsEnabled = true;
                        ButtonOneText = AppLanguage.Error;
                        ButtonTwoIsEnabled = false;
                        CurrentStatus = state;
                        break;
                    case State.PoweringUp:
                        MowerStatus = AppLanguage.TellavioPoweringUp;
                        ButtonOneIsEnabled = false;
                        ButtonTwoIsEnabled = false;
                        CurrentStatus = state;
                        break;
                    case State.Idle:
                        MowerStatus = AppLanguage.TellavioIdle;
                        ButtonOneIsEnabled = false;
                        ButtonTwoIsEnabled = false;
                        CurrentStatus = state;
                        break;
                    case State.Parked:
                        MowerStatus = AppLanguage.TellavioParked;
                        // A non-empty parked reason replaces the plain Parked text; the reason
                        // decoded last stays in effect, even for a Parked state from the
                        // MowerStatus point, which decodes none.
                        if (!string.IsNullOrEmpty(_parkedReason))
                        {
                            MowerStatus = _parkedReason;
                        }
                        
                        if (_parkedReasonStatus == ParkedReason.ParkedByUser)
                        {
                            ButtonOneText = AppLanguage.TellavioResume;
                        }
                        else
                        {
                            ButtonOneText = AppLanguage.TellavioPark;
                        }
                        ButtonOneIsEnabled = true;
                        ButtonTwoIsEnabled = false;
                        CurrentStatus = state;
                        break;
                    case State.Leaving:
                        MowerStatus = AppLanguage.TellavioLeaving;
                        ButtonOneText = AppLanguage.TellavioPause;
                        ButtonOneIsEnabled = true;
                        ButtonTwoText = AppLanguage.TellavioPark;
                        ButtonTwoIsEnabled = true;
                        CurrentStatus = state;
                        break;
                    case State.FatalError:
                        MowerStatus = AppLanguage.TellavioFatal;
                        ButtonOneText = AppLanguage.Error;
                        ButtonOneIsEnabled = true;
                        ButtonTwoIsEnabled = false;
                        CurrentStatus = state;
                        // Only FatalError opens the error popup by itself, subject to
                        // ShowErrorPopup's duplicate checks; plain Error waits for a button one
                        // click.
                        ShowErrorPopup();
                        break;
                    case State.RecoveryState:
                        MowerStatus = AppLanguage.TellavioRecovering;
                        ButtonOneIsEnabled = false;
                        ButtonTwoIsEnabled = false;
                        CurrentStatus = state;
                        break;
                    case State.AlarmState:
                        MowerStatus = AppLanguage.TellavioAlarmState;
                        ButtonOneIsEnabled = false;
                        ButtonTwoIsEnabled = false;
                        CurrentStatus = state;
                        break;
                }

                // Set for every state, including numbers without a case.
                MowerSubStatus = $"Substate: {CurrentSubState}";
            });
        }

        /// <summary>
        /// Purpose of the PIN prompt currently open; None means no prompt is pending, which both
        /// prompt gates require before opening another.
        /// </summary>
        public PinCodeAlertState CurrentAlarmState { get; private set; }

        public enum PinCodeAlertState
        {
            None,
            Alarm,
            StartMower
        }

        /// <summary>
        /// Unless forced, skips an error that repeats the previous id within 60 seconds of its
        /// timestamp, or any error while another non-forced popup is open. After the popup closes,
        /// the shown error becomes the previous one. Example: previous id 7 at 1000 and current id
        /// 7 at 1100 differ by 100 seconds, so the popup appears.
        /// </summary>
        private async void ShowErrorPopup(bool force = false)
        {
            if (!force)
            {
                if ((_previousErrorEventId == _errorEventId) &&
                    (_errorTimestamp - _previousErrorTimeStamp < 60))
                {
                    return;
                }

                if (_preventDuplicate)
                {
                    return;
                }

                _preventDuplicate = true;
            }

            // The timestamp is Unix seconds, converted to local time and formatted with the UI
            // culture.
            var ts = DateTimeOffset.FromUnixTimeSeconds(_errorTimestamp)
                .ToLocalTime().DateTime.ToString(CultureInfo.CurrentUICulture);
            var eventInfo = ErrorEventHelper.GetMessageFromEventId(_errorEventId);
            await PopupDialogHelper.ShowModal(_navigationService, Name,  eventInfo.ErrorMessage +" "+ AppLanguage.Clock + ": " + ts, eventInfo.DialogType);
            _preventDuplicate = false;
            _previousErrorEventId = _errorEventId;
            _previousErrorTimeStamp = _errorTimestamp;
        }

        /// <summary>
        /// Unsubscribe from datapoint event
        /// </summary>
        private void ReleaseUnmanagedResources()
        {
            // Readout is paused before unsubscribing; the null-conditional calls skip both steps
            // when no service was injected.
            _subscribeDataPointService?.PauseReadOut(DeviceId);
            _subscribeDataPointService?.UnSubscribeAllDataPointsForDevice(DeviceId);
        }

        #region dispose pattern

        /// <summary>
        /// Releases the subscription and suppresses the finalizer, so the finalizer never repeats
        /// the release.
        /// </summary>
        public void Dispose()
        {
            ReleaseUnmanagedResources();
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Pause the datapoint services before e.g. performing firmware update
        /// </summary>
        public void Pause()
        {
            // Unlike Dispose, the subscription stays registered, so Resume restarts polling with
            // the same handler.
            _subscribeDataPointService?.PauseReadOut(DeviceId);
        }

        /// <summary>
        /// Resume the datapoint services after e.g. performing firmware update has completed.
        /// </summary>
        public void Resume()
        {
            _subscribeDataPointService.ResumeReadOut(DeviceId);
        }
    }
}
