/*
 * Backs a device settings tab: it reads the device's name, rain-sensor flag, wire use, corridor
 * widths and five start points through IDeviceService, exposes them as bindable properties, and
 * writes edits back one setting at a time. Navigation hands in the device and fills the
 * start-point picker, and the first activation of the tab runs RefreshSettings once; after that
 * `_isLoaded` blocks any reload. Toggles and the name go straight to SaveDeviceSettings, while the
 * two distance sliders wait out a one-second timer and are saved only after that delay.
 * Start-point edits live in `_startPointDictionary`, are swapped in and out of the shared UI
 * properties as the picker changes, and are all sent together by SaveStartPointsCommand. When any
 * save has been attempted, OnNavigatedFrom adds a "refresh" parameter for the page left to.
 */
using Acr.UserDialogs;
using ApplicationInterfaces.Services;
using ApplicationInterfaces.UnitOfWork;
using ApplicationModels.DataResult;
using ApplicationModels.Enums;
using ApplicationModels.Models;
using ApplicationModels.Models.Device;
using ApplicationModels.Translation;
using ObreNex.Enums;
using ObreNex.Helpers;
using ObreNex.ViewDTO;
using Prism;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Timers;
using Device = Xamarin.Forms.Device;
using Service = ApplicationInterfaces.Services.Service;
using ApplicationInterfaces.Brandings;
using ZXing;

namespace ObreNex.ViewModels.Generic.Tellavio.Settings
{
    public class TellavioSettingsTabViewModel : BaseViewModel, INavigationAware, IActiveAware
    {
        #region Variables

        /// <summary>
        /// Last name read from or saved to the device; the Name setter compares against it to
        /// decide whether the OK button is enabled.
        /// </summary>
        private string _oldName               = string.Empty;
        private string _name                  = string.Empty;
        /// <summary>
        /// Holds the editable values of the five start points keyed StartPoint1..StartPoint5. It
        /// stays null until a device load has run LoadStartPoint, and every start-point method
        /// returns early while it is null.
        /// </summary>
        private Dictionary<SettingsType, StartPointInfo> _startPointDictionary;

        private readonly IDeviceService _deviceService;

        private DeviceItem _deviceItem;

        private bool _isOkBtnEnabled;
        private bool _isUseWire;
        private int  _maxDistFromBoundary;
        private int  _maxDistFromGuide;
        private bool _enabledStartpoint;
        private Timer _eventDispatcher1;
        private Timer _eventDispatcher2;
        /// <summary>
        /// Set by SaveDeviceSettings on any handled setting, read and cleared by OnNavigatedFrom.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// Counts slider change calls that were dropped. It is shared by both sliders and never
        /// reset, so only the first few calls on this instance are swallowed.
        /// </summary>
        private int _sliderLoadCount;
        private bool _isActive;

        private bool _directionGuide;
        private bool _directionBoundaryLeft;
        private bool _directionBoundaryRight;
        private int  _distance;
        private int  _howOften;
        /// <summary>
        /// Start point whose values are currently shown in the UI properties. Its default is 0,
        /// which matches no SettingsType member, so the first picker selection has nothing to write
        /// back.
        /// </summary>
        private SettingsType _oldStartPoint;
        /// <summary>
        /// Set in RefreshSettings' finally block, so it becomes true even when the loads fail; the
        /// tab then no longer reloads or rebuilds the picker.
        /// </summary>
        private bool _isLoaded;

        private string _selectedStartPoint;
        private List<string> _startPointsList;
        private bool _startPointEnabled;
        private bool _isUseRainSensor;
        private bool _isTogglingStartPoint = true;
        /// <summary>
        /// These four fields are static, so the debounce gates and last slider values are shared by
        /// every instance of this view model.
        /// </summary>
        private static volatile bool _dispatcherTimer1GateKeeper;
        private static volatile int _dispatcherTimer1LastValue;
        private static volatile bool _dispatcherTimer2GateKeeper;
        private static volatile int _dispatcherTimer2LastValue;
        /// <summary>
        /// Rain-sensor value last read from or successfully written to the device; DoChangeSetting
        /// skips the save when the toggle already matches it.
        /// </summary>
        private bool resRainResult;

        #endregion

        #region Properties

        public string Name
        {
            get => _name;
            // The OK button is enabled only when the new value is non-empty and differs from
            // `_oldName`. For example, with `_oldName` "Garden", typing "Garden" disables it and
            // "Garden2" enables it.
            set
            {
                SetProperty(ref _name, value);
                if (value != _oldName && !string.IsNullOrEmpty(value))
                    IsOkBtnEnabled = true;
                else
                    IsOkBtnEnabled = false;
            }
        }

        public bool IsOkBtnEnabled
        {
            get => _isOkBtnEnabled;
            set => SetProperty(ref _isOkBtnEnabled, value);
        }

        public ImageSource MowerBigImage
        {
            get;
            set;
        }

        public Color HeadingColor { get; set; }

        public ImageSource GardenPicture { get; }

        public bool IsUseRainSensor
        {
            get => _isUseRainSensor;
            set => SetProperty(ref _isUseRainSensor, value);
        }

        public bool IsUseWire
        {
            get => _isUseWire;
            set => SetProperty(ref _isUseWire, value);
        }

        public int MaxDistFromBoundary
        {
            get => _maxDistFromBoundary;
            set => SetProperty(ref _maxDistFromBoundary, value);
        }

        public int MaxDistFromGuide
        {
            get => _maxDistFromGuide;
            set => SetProperty(ref _maxDistFromGuide, value);
        }

        public bool EnabledStartpoint
        {
            get => _enabledStartpoint;
            set => SetProperty(ref _enabledStartpoint, value);
        }

        public bool DirectionGuide
        {
            get => _directionGuide;
            // The three direction flags act as a radio group: setting one to true clears the other
            // two, while setting one to false leaves the others unchanged. The nested false
            // assignments do not recurse further because the clearing branch runs only for true.
            set
            {
                SetProperty(ref _directionGuide, value);
                if (value)
                {
                    DirectionBoundaryLeft = DirectionBoundaryRight = false;
                }
            }
        }

        public bool DirectionBoundaryRight
        {
            get => _directionBoundaryRight;
            set
            {
                SetProperty(ref _directionBoundaryRight, value);
                if (value)
                {
                    DirectionBoundaryLeft = DirectionGuide = false;
                }
            }
        }

        public bool DirectionBoundaryLeft
        {
            get => _directionBoundaryLeft;
            set
            {
                SetProperty(ref _directionBoundaryLeft, value);
                if (value)
                {
                    DirectionBoundaryRight = DirectionGuide = false;
                }
            }
        }

        public int Distance
        {
            get => _distance;
            set => SetProperty(ref _distance, value);
        }

        public int HowOften
        {
            get => _howOften;
            set => SetProperty(ref _howOften, value);
        }

        public string SelectedStartPoint
        {
            get => _selectedStartPoint;
            // Picker entries end in the start point's digit, so the last character selects the
            // point. For example, an entry ending in " 3" passes "3" to ToggleStartPoint, which
            // stores the shown values under the previous point and loads StartPoint3. A null value
            // only updates the backing field.
            set
            {
                SetProperty(ref _selectedStartPoint, value);

                if (value == null)
                    return;
                StartPointEnabled = true;
                _selectedStartPoint = value;
                ToggleStartPoint(value.Substring(value.Length - 1, 1));
            }
        }

        public bool StartPointEnabled
        {
            get => _startPointEnabled;
            set => SetProperty(ref _startPointEnabled, value);
        }

        #endregion

        #region Commands

        public List<string> StartPointsList
        {
            get => _startPointsList;
            set => SetProperty(ref _startPointsList, value);
        }

        public DelegateCommand<object> ChangeSetting { get; }
        public DelegateCommand ChangeName { get; }
        public DelegateCommand SaveStartPointCommand { get; }
        public DelegateCommand OpenSecurityPage { get; }
        public DelegateCommand SetNewLoopCodeCommand { get; }
        /// <summary>
        /// Stays 0 until a "deviceItem" navigation parameter arrives, and every device call uses
        /// it.
        /// </summary>
        private int DeviceId { get; set; } = 0;
        #endregion

        public TellavioSettingsTabViewModel(INavigationService navigationService, IDeviceService deviceService, IBrandDesign branding) : base(navigationService)
        {
            // Runs while `_oldName` is still empty, so the OK button starts enabled whenever this
            // text is non-empty.
            Name = AppLanguage.Tellavio;

            _deviceService = deviceService;

            GardenPicture = ImageSource.FromResource("ObreNex.Assets.Images.gardensketch.png");

            MowerBigImage = branding.BigMowerImageSource;
            HeadingColor = branding.HeaderColor;

            ChangeSetting      = new DelegateCommand<object>(DoChangeSetting);
            ChangeName         = new DelegateCommand(DoChangeName);
            SaveStartPointCommand = new DelegateCommand(SaveStartPoints);
            OpenSecurityPage = new DelegateCommand(NavigateToSecurityPage);
            SetNewLoopCodeCommand = new DelegateCommand(ShowPinCodePopupPage);
        }

        private void ShowPinCodePopupPage()
        {
            // A loop code comes back through the "PinCode" navigation parameter, which
            // OnNavigatingTo passes to SetNewLoopCode.
            NavigateAsync("PinCodePopupPage");
        }

        private async void SetNewLoopCode(ushort pinCode)
        {
            // The loading indicator is disposed only after any error dialog closes. A failure is
            // reported when the call itself fails or when the device answers with a code other
            // than Success.
            using (UserDialogs.Instance.Loading())
            {
                var res = await _deviceService.SetNewReadomLoopCodeAsync(DeviceId, pinCode);
                if (res.Type != ResultType.Success || res.Data != ReturnCode.Success)
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, AppLanguage.SettingSetNewLoopCodeError,
                        DialogType.Error);
                    return;
                }
            }
        }
        /// <summary>
        /// Used to send what needs to be sent from this to the layer above when page is navigation going away from.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The "refresh" key is added with a null value, so the receiving page only tests for
            // its presence. The flag is cleared so that each save is reported once.
            if (_isDirty)
                parameters.Add("refresh", null);

            _isDirty = false;
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            // The device item and picker setup run in a block queued to the main thread. The
            // PinCode branch below runs directly when this method is called, not inside that
            // queued block.
            Device.BeginInvokeOnMainThread(async () =>
            {
                using (UserDialogs.Instance.Loading())
                {
                    if (parameters.ContainsKey("deviceItem"))
                    {
                        _deviceItem = (DeviceItem) parameters["deviceItem"];
                        DeviceId    = _deviceItem.DeviceId;
                    }

                    if (!_isLoaded)
                        SetupStartPointPicker();
                }
            });

            if (parameters.ContainsKey("PinCode"))
            {
                // UInt16.Parse throws on text that is not a number or is outside 0..65535; for
                // example, "70000" raises an OverflowException.
                var pinCode = UInt16.Parse(parameters["PinCode"] as string);
                SetNewLoopCode(pinCode);
            }
        }

        /// <summary>
        /// Fills the imowpicker with values.
        /// </summary>
        private void SetupStartPointPicker()
        {
            // The numbering " 1".." 5" is relied on by the SelectedStartPoint setter, which reads
            // the last character back as the start-point digit.
            StartPointsList = new List<string>();
            StartPointsList.Add(AppLanguage.TellavioSettingsPageStartingPointHeader + " 1");
            StartPointsList.Add(AppLanguage.TellavioSettingsPageStartingPointHeader + " 2");
            StartPointsList.Add(AppLanguage.TellavioSettingsPageStartingPointHeader + " 3");
            StartPointsList.Add(AppLanguage.TellavioSettingsPageStartingPointHeader + " 4");
            StartPointsList.Add(AppLanguage.TellavioSettingsPageStartingPointHeader + " 5");
        }

        public bool IsActive
        {
            get => _isActive;
            // Only a change to true before the first load starts RefreshSettings. Its task is not
            // awaited, so the setter returns while loading is still running. IsActiveChanged is
            // not raised here.
            set
            {
                _isActive = value;
                if (value)
                {
                    if (!_isLoaded)
                        RefreshSettings();
                }
            }
        }

        public event EventHandler IsActiveChanged;

        private void NavigateToSecurityPage()
        {
            INavigationParameters parameter = new NavigationParameters();
            // Passes `_deviceItem` as it stands, which is null if no "deviceItem" parameter has
            // arrived yet.
            parameter.Add("deviceItem", _deviceItem);
            NavigateAsync("TellavioSecuritySettingsPage", parameter);
        }

        #region Event Timer Dispatcher

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the save is queued to the
        /// main thread. The gate is reopened only after that save finishes, so changes made while
        /// it runs start no new timer.
        /// </summary>
        private void dispatcherTimer1_Tick(object sender, EventArgs e)
        {
            // The last slider value recorded by DoChangeSetting is compared with the current
            // property. A match means the value is treated as settled and is saved; otherwise
            // nothing is stored on this tick.
            if (_maxDistFromBoundary == _dispatcherTimer1LastValue)
            {
                DebugWrite($"Value locked in is {_maxDistFromBoundary}");
                Device.BeginInvokeOnMainThread(
                    async () =>
                    {
                        await SaveDeviceSettings(SettingsType.MaxDistFromBoundary);
                        _dispatcherTimer1GateKeeper = false;
                    });
            }
            else
            {
                DebugWrite($"Skipped storing 1");
            }
        }

        private void dispatcherTimer2_Tick(object sender, EventArgs e)
        {
            if (_maxDistFromGuide == _dispatcherTimer2LastValue)
            {
                DebugWrite($"Value locked in is {_maxDistFromGuide}");
                Device.BeginInvokeOnMainThread(
                    async () =>
                    {
                        await SaveDeviceSettings(SettingsType.MaxDistFromGuide);
                        _dispatcherTimer2GateKeeper = false;
                    });
            }
            else
            {
                DebugWrite($"Skipped storing 2");
            }
        }

        #endregion

        private void DebugWrite(string str)
        {
        }

        private async void DoChangeSetting(object parameter)
        {
            // The parameter must be a boxed SettingsType, because the cast throws for any other
            // type. Because this is async void, such an exception is not returned to the command.
            if ((SettingsType) parameter == SettingsType.MaxDistFromBoundary)
            {
                // A boundary change is acted on only after two change calls in total have been
                // dropped, and a guide change after one. For example, on a fresh instance the
                // first two calls of either kind only increment `_sliderLoadCount`.
                if (_sliderLoadCount < 2)
                {
                    _sliderLoadCount++;
                    return;
                }

                // Every change records the latest value. Only the first change while the gate is
                // open starts a one-shot timer of 1000 ms, so a burst of drags results in one save
                // about a second after the burst began.
                _dispatcherTimer1LastValue = _maxDistFromBoundary;

                DebugWrite($"Value to prove: {_maxDistFromBoundary}");
                if (!_dispatcherTimer1GateKeeper)
                {
                    DebugWrite("Started Timer1");
                    _dispatcherTimer1GateKeeper = true;
                    _eventDispatcher1           = new Timer(1000);
                    _eventDispatcher1.AutoReset = false;
                    _eventDispatcher1.Elapsed   += dispatcherTimer1_Tick;
                    _eventDispatcher1.Start();
                }
            }
            else if ((SettingsType)parameter == SettingsType.MaxDistFromGuide)
            {
                if (_sliderLoadCount < 1)
                {
                    _sliderLoadCount++;
                    return;
                }

                _dispatcherTimer2LastValue = _maxDistFromGuide;

                DebugWrite($"Value to prove: {_maxDistFromGuide}");
                if (!_dispatcherTimer2GateKeeper)
                {
                    DebugWrite("Started Timer2");
                    _dispatcherTimer2GateKeeper = true;
                    _eventDispatcher2           = new Timer(1000);
                    _eventDispatcher2.AutoReset = false;
                    _eventDispatcher2.Elapsed   += dispatcherTimer2_Tick;
                    _eventDispatcher2.Start();
                }
            }
            else if ((SettingsType)parameter == SettingsType.UseRainSensor)
            {
                // Skips the write when the toggle already equals the value the device was last
                // known to hold, for example when the toggle is set from a load.
                if (resRainResult == IsUseRainSensor) return;
                await SaveDeviceSettings((SettingsType) parameter);
            }
            else
            {
                // Other types, such as UseWire, are saved at once. A type without a case in
                // SaveDeviceSettings makes it throw ArgumentOutOfRangeException.
                await SaveDeviceSettings((SettingsType) parameter);
            }
        }

        private async void DoChangeName()
        {
            // The current name becomes the new baseline whatever the save returned, so the OK
            // button stays off until the name is edited again.
            await SaveDeviceSettings(SettingsType.Name);
            _oldName      = Name;
            IsOkBtnEnabled = false;
        }

        private void ToggleStartPoint(string number)
        {
            // A digit outside "1".."5" leaves this default, so such a selection shows StartPoint1.
            var newSetting = SettingsType.StartPoint1;
            switch (number)
            {
                case "1":
                    newSetting = SettingsType.StartPoint1;
                    break;
                case "2":
                    newSetting = SettingsType.StartPoint2;
                    break;
                case "3":
                    newSetting = SettingsType.StartPoint3;
                    break;
                case "4":
                    newSetting = SettingsType.StartPoint4;
                    break;
                case "5":
                    newSetting = SettingsType.StartPoint5;
                    break;
            }

            // The UI properties are written back into the previous point's entry before they are
            // overwritten with the new point's values; reversing these steps would lose the edits
            // made to the previous point.
            SaveStartPoint(_oldStartPoint);
            switch (newSetting)
            {
                case SettingsType.StartPoint1:
                    SetStartPointGuiSelected(SettingsType.StartPoint1);
                    break;
                case SettingsType.StartPoint2:
                    SetStartPointGuiSelected(SettingsType.StartPoint2);
                    break;
                case SettingsType.StartPoint3:
                    SetStartPointGuiSelected(SettingsType.StartPoint3);
                    break;
                case SettingsType.StartPoint4:
                    SetStartPointGuiSelected(SettingsType.StartPoint4);
                    break;
                case SettingsType.StartPoint5:
                    SetStartPointGuiSelected(SettingsType.StartPoint5);
                    break;
            }

            _oldStartPoint = newSetting;
        }

        private void SaveStartPoint(SettingsType oldStartPoint)
        {
            if (_startPointDictionary == null) return;
            // StartPointInfo is a class, so the entry in the dictionary is changed in place. The
            // How codes written here (left 3, right 2, guide 0) are those read by
            // SetStartPointGuiSelected. With no direction selected, How keeps its earlier value.
            if (_startPointDictionary.TryGetValue(oldStartPoint, out var info))
            {
                info.HowOften = HowOften;
                info.Distance = Distance;
                info.Enabled = EnabledStartpoint;
                if (DirectionBoundaryLeft)
                {
                    info.How = 3;
                }
                else if (DirectionBoundaryRight)
                {
                    info.How = 2;
                }
                else if (DirectionGuide)
                {
                    info.How = 0;
                }
            }
        }

        /// <summary>
        /// Saves the start points.
        /// </summary>
        private async void SaveStartPoints()
        {
            if (_startPointDictionary == null) return;
            SaveStartPoint(_oldStartPoint);
            // The shares of enabled points may total at most 100. For example, enabled points with
            // 60 and 50 give 110, which shows an error and sends nothing, while a disabled point's
            // share is not counted.
            var sum = _startPointDictionary.Values.Where(x => x.Enabled).Sum(x => x.HowOften);
            if (sum > 100)
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.SaveStartPoints, AppLanguage.StartPointMoreThanHundredPercent,
                    DialogType.Error);
                return;
            }
            // Each point sends its enabled flag and then its settings, and every call runs even
            // after an earlier one failed. `saved` collects all results, so one error dialog is
            // shown after the loading indicator closes. The casts to byte and ushort cut off
            // values outside those ranges.
            var saved = true;
            using (UserDialogs.Instance.Loading(AppLanguage.SavingSettings))
            {
                SaveStartPoint(_oldStartPoint);
                byte enabled = 0;
                GetStartPointResponse response = null;
                if (_startPointDictionary.TryGetValue(SettingsType.StartPoint1, out var info))
                {
                    if (info.Enabled)
                        enabled = 1;
                    else enabled = 0;
                    saved &= (await _deviceService.SetStartPointEnabledSettingAsync(DeviceId, 1, enabled)).Type == ResultType.Success;
                    saved &= (await _deviceService.SetStartPointSettingsAsync(DeviceId, 1, (byte)info.How,
                        (ushort)info.Distance, (ushort)info.HowOften)).Type == ResultType.Success;
                }
                if (_startPointDictionary.TryGetValue(SettingsType.StartPoint2, out info))
                {
                    if (info.Enabled)
                        enabled = 1;
                    else enabled = 0;
                    saved &= (await _deviceService.SetStartPointEnabledSettingAsync(DeviceId, 2, enabled)).Type == ResultType.Success;
                    saved &= (await _deviceService.SetStartPointSettingsAsync(DeviceId, 2, (byte) info.How,
                        (ushort) info.Distance, (ushort) info.HowOften)).Type == ResultType.Success;
                }
                if (_startPointDictionary.TryGetValue(SettingsType.StartPoint3, out info))
                {
                    if (info.Enabled)
                        enabled = 1;
                    else enabled = 0;
                    saved &= (await _deviceService.SetStartPointEnabledSettingAsync(DeviceId, 3, enabled)).Type == ResultType.Success;
                    saved &= (await _deviceService.SetStartPointSettingsAsync(DeviceId, 3, (byte) info.How,
                        (ushort) info.Distance, (ushort) info.HowOften)).Type == ResultType.Success;
                }
                if (_startPointDictionary.TryGetValue(SettingsType.StartPoint4, out info))
                {
                    if (info.Enabled)
                        enabled = 1;
                    else enabled = 0;
                    saved &= (await _deviceService.SetStartPointEnabledSettingAsync(DeviceId, 4, enabled)).Type == ResultType.Success;
                    saved &= (await _deviceService.SetStartPointSettingsAsync(DeviceId, 4, (byte) info.How,
                        (ushort) info.Distance, (ushort) info.HowOften)).Type == ResultType.Success;
                }
                if (_startPointDictionary.TryGetValue(SettingsType.StartPoint5, out info))
                {
                    if (info.Enabled)
                        enabled = 1;
                    else enabled = 0;
                    saved &= (await _deviceService.SetStartPointEnabledSettingAsync(DeviceId, 5, enabled)).Type == ResultType.Success;
                    var result = await _deviceService.SetStartPointSettingsAsync(DeviceId, 5, (byte) info.How,
                        (ushort) info.Distance, (ushort) info.HowOften);
                    if (result.Type == ResultType.Success)
                        response = result.Data;
                    else saved = false;
                }
            }
            if (!saved)
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.SaveStartPoints, AppLanguage.SettingStartPointError,
                    DialogType.Error);
        }

        private void LoadStartPoint(GetStartPointResponse data)
        {
            // Rebuilds the dictionary with all five keys, which lets
            // LoadStartPointsFromDeviceAsync use the indexer without a lookup check. A distance of
            // 0 is stored as 1, and Enabled stays false until the enabled flags are read.
            _startPointDictionary = new Dictionary<SettingsType, StartPointInfo>();
            var info1 = new StartPointInfo
            {
                Distance = data.Pos1Distance == 0 ? 1 : data.Pos1Distance,
                How = data.Pos1How,
                HowOften = data.Pos1HowOften,
            };
            _startPointDictionary.Add(SettingsType.StartPoint1, info1);
            var info2 = new StartPointInfo
            {
                Distance = data.Pos2Distance == 0 ? 1 : data.Pos2Distance,
                How = data.Pos2How,
                HowOften = data.Pos2HowOften,
            };
            _startPointDictionary.Add(SettingsType.StartPoint2, info2);
            var info3 = new StartPointInfo
            {
                Distance = data.Pos3Distance == 0 ? 1 : data.Pos3Distance,
                How = data.Pos3How,
                HowOften = data.Pos3HowOften,
            };
            _startPointDictionary.Add(SettingsType.StartPoint3, info3);
            var info4 = new StartPointInfo
            {
                Distance = data.Pos4Distance == 0 ? 1 : data.Pos4Distance,
                How = data.Pos4How,
                HowOften = data.Pos4HowOften,
            };
            _startPointDictionary.Add(SettingsType.StartPoint4, info4);
            var info5 = new StartPointInfo
            {
                Distance = data.Pos5Distance == 0 ? 1 : data.Pos5Distance,
                How = data.Pos5How,
                HowOften = data.Pos5HowOften,
            };
            _startPointDictionary.Add(SettingsType.StartPoint5, info5);
        }

        private void SetStartPointGuiSelected(SettingsType startPoint)
        {
            if (_startPointDictionary == null) return;
            if (_startPointDictionary.TryGetValue(startPoint, out var info))
            {
                // All three direction flags are cleared first. How 0 or 1 selects the guide, 2 the
                // right boundary and 3 the left boundary, while any other code leaves all three
                // off.
                if (info != null)
                {
                    DirectionBoundaryLeft = false;
                    DirectionBoundaryRight = false;
                    DirectionGuide = false;
                    switch (info.How)
                    {
                        case 0:
                        case 1:
                            DirectionGuide = true;
                            break;
                        case 2:
                            DirectionBoundaryRight = true;
                            break;
                        case 3:
                            DirectionBoundaryLeft = true;
                            break;

                    }
                    EnabledStartpoint = info.Enabled;
                    HowOften = info.HowOften;
                    Distance = info.Distance;
                }
            }
        }

        /// <summary>
        /// Updates the settings for the start points.
        /// </summary>
        private async Task<(bool isSuccess, IEnumerable<string> errors)> LoadStartPointsFromDeviceAsync()
        {
            // On a serial communication failure a default response is loaded so the dictionary
            // exists, and the error list holds "NAK". Other failures return the service's errors
            // and leave the dictionary as it was.
            var all = await _deviceService.GetAllStartPointSettingsAsync(DeviceId);
            if (all.Type == ResultType.SerialPortCommunicationFailed)
            {
                LoadStartPoint(new GetStartPointResponse());
                return (false, new List<string>{"NAK"});
            }
            if (all.Type != ResultType.Success)
            {
                return (false, all.Errors);
            }
            LoadStartPoint(all.Data);
            // Each point's enabled flag is read with its own call, and the matching field of the
            // reply is used. A failed read leaves that point disabled without reporting an error.
            var res = await _deviceService.GetStartPointEnabledSettingAsync(DeviceId, 1);
            if (res.Type == ResultType.Success)
            {
                _startPointDictionary[SettingsType.StartPoint1].Enabled = res.Data.EnableStartPos1;
            }

            res = await _deviceService.GetStartPointEnabledSettingAsync(DeviceId, 2);
            if (res.Type == ResultType.Success)
            {
                _startPointDictionary[SettingsType.StartPoint2].Enabled = res.Data.EnableStartPos2;
            }
            res = await _deviceService.GetStartPointEnabledSettingAsync(DeviceId, 3);
            if (res.Type == ResultType.Success)
            {
                _startPointDictionary[SettingsType.StartPoint3].Enabled = res.Data.EnableStartPos3;
            }
            res = await _deviceService.GetStartPointEnabledSettingAsync(DeviceId, 4);
            if (res.Type == ResultType.Success)
            {
                _startPointDictionary[SettingsType.StartPoint4].Enabled = res.Data.EnableStartPos4;
            }
            res = await _deviceService.GetStartPointEnabledSettingAsync(DeviceId, 5);
            if (res.Type == ResultType.Success)
            {
                _startPointDictionary[SettingsType.StartPoint5].Enabled = res.Data.EnableStartPos5;
            }

            return (true, null);
        }

        /// <summary>
        /// Loads the settings from device.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns><code>true</code> if success, otherwise <code>false</code>.</returns>
        private async Task<bool> LoadDeviceSettings(SettingsType type)
        {
            try
            {
                // This list stays empty unless a case sets it, so the StartPoints case never shows
                // the error dialog below.
                IEnumerable<string> errors = new List<string>();

                switch (type)
                {
                    #region Name

                    case SettingsType.Name:
                        var resName = await _deviceService.GetDeviceName(DeviceId);
                        if (resName.Type != ResultType.Success)
                        {
                            errors = resName.Errors;
                        }
                        else
                        {
                            Name     = resName.Data;
                            _oldName = Name;
                        }

                        break;

                    #endregion

                    #region RainSensor

                    case SettingsType.UseRainSensor:
                        var resRain = await _deviceService.GetRainSensorSetting(DeviceId);
                        if (resRain.Type != ResultType.Success)
                        {
                            errors = resRain.Errors;
                        }
                        else
                        {
                            IsUseRainSensor = resRain.Data;
                            resRainResult = resRain.Data;
                        }

                        break;

                    #endregion

                    #region UseWire

                    case SettingsType.UseWire:
                        var resWire = await _deviceService.GetUseWireSettingAsync(DeviceId);
                        // A serial communication failure returns false without showing a dialog,
                        // unlike other failures, which show the bundled errors.
                        if (resWire.Type == ResultType.SerialPortCommunicationFailed) return false;
                        if (resWire.Type != ResultType.Success)
                        {
                            errors = resWire.Errors;
                        }
                        else
                            IsUseWire = resWire.Data;

                        break;

                    #endregion

                    #region MaxDistanceFromBoundary

                    case SettingsType.MaxDistFromBoundary:
                        var resMax1 = await _deviceService.GetCorridorWidthAsync(DeviceId);

                        if (resMax1.Type == ResultType.SerialPortCommunicationFailed) return false;
                        if (resMax1.Type != ResultType.Success)
                        {
                            errors = resMax1.Errors;
                        }
                        else
                        {
                            // One corridor-width reply fills both slider values. Setting them here
                            // raises property changes, which is when the slider change counter in
                            // DoChangeSetting may be consumed.
                            MaxDistFromBoundary = resMax1.Data.MaxDistanceBoundaryWire;
                            MaxDistFromGuide    = resMax1.Data.MaxDistanceGuideWire1;
                        }

                        break;

                    #endregion

                    #region StartPoints

                    case SettingsType.StartPoints:
                        var res = await LoadStartPointsFromDeviceAsync();

                        break;

                        #endregion
                }
                if (errors.Any())
                {
                    var errMess = BundleErrors(errors);
                    if (!string.IsNullOrEmpty(errMess))
                    {
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.ErrorLoadSettings, errMess,
                            DialogType.Error);
                        return false;
                    }
                }
            }
            catch (TaskCanceledException taske)
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.ErrorLoadSettings,
                    AppLanguage.ConnectionProblems, DialogType.Error);
                return false;
            }
            catch (Exception e)
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.ErrorLoadSettings,
                    e.Message, DialogType.Error);
                return false;
            }


            return true;
        }

        private string BundleErrors(IEnumerable<string> errors)
        {
            // A null list gives the no-description text; otherwise the errors are joined with
            // newlines. For example, "A" and "B" give "A", a newline, then "B".
            if (errors == null)
                return AppLanguage.NoErrorDescription;

            return errors.Aggregate((a, b) => a + Environment.NewLine + b);
        }

        /// <summary>
        /// Saves the settings to mower.
        /// </summary>
        /// <param name="type">The type</param>
        /// <returns>If it was successful.</returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        private async Task<bool> SaveDeviceSettings(SettingsType type)
        {
            using (UserDialogs.Instance.Loading(AppLanguage.SavingSettings))
            {
                Result<ReturnCode> res;
                switch (type)
                {
                    #region Name

                    case SettingsType.Name:
                        // Uses `_deviceItem.Sn`, so a "deviceItem" parameter must have arrived
                        // before a name save.
                        res = await _deviceService.SetDeviceName(DeviceId, Name, _deviceItem.Sn);
                        if (res.Type != ResultType.Success)
                            await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error,
                                AppLanguage.SettingSetDeviceNameError,
                                DialogType.Error);

                        break;

                    #endregion

                    #region RainSensor

                    case SettingsType.UseRainSensor:
                        res = await _deviceService.SetRainSensorSetting(DeviceId, IsUseRainSensor);

                        if (res.Type != ResultType.Success)
                            await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error,
                                AppLanguage.SettingSetRainSensorError,
                                DialogType.Error);
                        else resRainResult = IsUseRainSensor;
                        break;

                    #endregion

                    #region UseWire

                    case SettingsType.UseWire:
                        res = await _deviceService.SetUseWireSettingAsync(DeviceId, IsUseWire);

                        if (res.Type != ResultType.Success)
                            await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error,
                                AppLanguage.SettingUseBoundaryWireError,
                                DialogType.Error);

                        break;

                    #endregion

                    #region MaxDistanceFromBoundary

                    case SettingsType.MaxDistFromBoundary:
                        res = await _deviceService.SetCorridorWidthForBoundaryWireAsync(DeviceId, MaxDistFromBoundary);

                        if (res.Type != ResultType.Success)
                            await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error,
                                AppLanguage.SettingMaxDistanceError,
                                DialogType.Error);

                        break;

                    #endregion

                    #region MaxDistanceFromGuide

                    case SettingsType.MaxDistFromGuide:
                        res = await _deviceService.SetCorridorWidthForGuideWireAsync(DeviceId, MaxDistFromGuide);

                        if (res.Type != ResultType.Success)
                            await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error,
                                AppLanguage.SettingMaxDistanceFollowGWError,
                                DialogType.Error);

                        break;

                        #endregion

                    // StartPoints and StartPoint1..StartPoint5 have no case here and throw; start
                    // points are written only by SaveStartPoints.
                    default:
                        throw new ArgumentOutOfRangeException(nameof(type), type, null);
                }

                // Set after any handled write, successful or not, so leaving the page asks for a
                // refresh either way. A failed write shows both the setting's own message and then
                // the bundled service errors.
                _isDirty = true;
                if (res != null)
                {
                    if (res.Type != ResultType.Success)
                    {
                        var errMess = BundleErrors(res.Errors);
                        if (!string.IsNullOrEmpty(errMess))
                        {
                            await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, errMess,
                                DialogType.Error);
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Refreshes the settings.
        /// </summary>
        private async Task RefreshSettings()
        {
            // The loads run one after another in this order, and a failed load does not stop the
            // rest, since LoadDeviceSettings reports its own errors and catches exceptions.
            using (UserDialogs.Instance.Loading())
            {
                try
                {
                    await LoadDeviceSettings(SettingsType.Name);
                    await LoadDeviceSettings(SettingsType.UseRainSensor);
                    await LoadDeviceSettings(SettingsType.UseWire);
                    await LoadDeviceSettings(SettingsType.MaxDistFromBoundary);
                    await LoadDeviceSettings(SettingsType.StartPoints);
                }
                finally
                {
                    _isLoaded = true;
                }
            }
        }

        /// <summary>
        /// The values are spaced apart: Name 1, UseRainSensor 2, UseWire 8, MaxDistFromBoundary 9,
        /// MaxDistFromGuide 10, StartPoint1..StartPoint5 11..15 and StartPoints 20. No member has
        /// the value 0.
        /// </summary>
        public enum SettingsType
        {
            #region Info

            Name = 1,
            UseRainSensor,
            #endregion
            #region AdvancedSettings

            UseWire = 8,
            MaxDistFromBoundary,
            MaxDistFromGuide,
            StartPoints = 20,
            StartPoint1 = 11,
            StartPoint2,
            StartPoint3,
            StartPoint4,
            StartPoint5,

            #endregion
        }

        /// <summary>
        /// Local copy of one start point. How uses the codes read by SetStartPointGuiSelected, and
        /// HowOften is the share summed against the limit of 100 in SaveStartPoints.
        /// </summary>
        public class StartPointInfo
        {
            public bool Enabled { get; set; }
            public int How { get; set; }
            public int HowOften { get; set; }
            public int Distance { get; set; }
        }
    }
}
