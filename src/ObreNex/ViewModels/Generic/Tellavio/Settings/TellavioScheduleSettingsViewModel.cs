/*
 * Drives a page that edits a device's weekly schedule, with two timers per day from Monday to
 * Sunday, and shows and sets the device clock. When the page becomes active, IsActive starts a
 * one-time load on the main thread. GetWeekTimers reads the timers through IDeviceService, turns
 * each day's two WeekTimer records into a TellavioTimerDay with CreateDayTimer, then reads the
 * clock. SaveTimers turns the seven rows back into WeekTimer pairs in the same Monday-first order
 * and writes them in one call. DeviceId must be set by OnNavigatingTo first, because every device
 * call uses it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Enums;
using ApplicationModels.Translation;
using ObreNex.Enums;
using ObreNex.ViewDTO;
using ObreNex.Helpers;
using Prism;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.Tellavio.Settings
{
    /// <summary>
    /// View model for the Tellavio schedule settings page (timers that define the autonomous work time per day).
    /// </summary>
    /// <seealso cref="ObreNex.ViewModels.Generic.BaseViewModel" />
    public class TellavioScheduleSettingsViewModel: BaseViewModel, IActiveAware, INavigationAware
    {
        private readonly ISettingsRepository _settingsRepository;
        private readonly IDeviceService _deviceService;

        /// <summary>
        /// Bound list of seven rows, where index 0 is Monday and index 6 is Sunday; SaveTimers
        /// relies on this order by index.
        /// </summary>
        private ObservableCollection<TellavioTimerDay> _weekTimers;

        /// <summary>
        /// Set only after the first load finishes, so later activations do not reload and overwrite
        /// unsaved edits.
        /// </summary>
        private bool _isLoaded;

        private bool _isActive;

        private DeviceItem _deviceItem;

        private bool _saveButtonVisible;
        private string _clock;
        /// <summary>
        /// Device offset from UTC in seconds, for example 7200 for UTC+2; SetClock and GetClock
        /// both assign it.
        /// </summary>
        private int _timeZoneOffset;
        

        private bool _clockVisible;

        public ObservableCollection<TellavioTimerDay> WeekTimers
        {
            get { return _weekTimers; }
            set { SetProperty(ref _weekTimers, value); }
        }

        public DelegateCommand SaveTimersCommand { get; set; }
        public DelegateCommand SetClockCommand { get; set; }
        public DelegateCommand SetDefaultSchemaCommand { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the save button is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if save button is visible; otherwise, <c>false</c>.
        /// </value>
        public bool SaveButtonVisible
        {
            get { return _saveButtonVisible; }
            set { SetProperty(ref _saveButtonVisible, value); }
        }

        public bool ClockVisible
        {
            get { return _clockVisible; }
            set { SetProperty(ref _clockVisible, value); }
        }

        /// <summary>
        /// Gets or sets the mower's clock (time) for display.
        /// </summary>
        public string Clock
        {
            get { return _clock; }
            set { SetProperty(ref _clock, value); }
        }

        public int DeviceId { get; set; }

        public TellavioScheduleSettingsViewModel(INavigationService navigationService, ISettingsRepository settingsRepository, IDeviceService deviceService)
            : base(navigationService)
        {
            _settingsRepository = settingsRepository;
            _deviceService = deviceService;
            IsActiveChanged += OnIsActiveChanged;

            SaveTimersCommand = new DelegateCommand(SaveTimers);
            SetClockCommand = new DelegateCommand(SetClock);
            SetDefaultSchemaCommand = new DelegateCommand(SetDefaultSchema);
        }

        /// <summary>
        /// Resets every day to the default schema of timer 1 running 00:00–23:59; the edits are not
        /// written until SaveTimers runs. Assigning a new collection at the end raises the
        /// WeekTimers change notification again with the filled list.
        /// </summary>
        private void SetDefaultSchema()
        {
            WeekTimers = new ObservableCollection<TellavioTimerDay>();
            var listofGuiTimers = CreateEmptyWeekTimers();
            foreach (var timer in listofGuiTimers)
            {
                WeekTimers.Add(timer);
            }
            WeekTimers = new ObservableCollection<TellavioTimerDay>(WeekTimers);
        }


        /// <summary>
        /// Sends the phone's current UTC time in Unix seconds and the local zone's offset, then
        /// reads the clock back so Clock shows the value the device now reports. The loading dialog
        /// is closed and reopened between the two steps, so the read-back shows a plain loading
        /// indicator.
        /// </summary>
        private async void SetClock()
        {
            using (UserDialogs.Instance.Loading(AppLanguage.SavingSettings))
            {
                var tz = TimeZoneInfo.Local; // Tellavioer are relative their home 
                // The offset is taken at the current moment, so daylight saving time is included;
                // for example, Central Europe in summer gives 7200.
                _timeZoneOffset = (int)tz.GetUtcOffset(DateTime.Now).TotalSeconds;
                var utcTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

                await _deviceService.SetClockAsync(DeviceId, (uint) utcTime, _timeZoneOffset);
            }

            using (UserDialogs.Instance.Loading())
            { 
                 await GetClock(DeviceId);
            }
        }

        private void OnIsActiveChanged(object sender, EventArgs e)
        {
      
            if (IsActive)
            {
      
            }
        }

        /// <summary>
        /// LoadTimers is the only path that sets _isLoaded, and it does so after GetWeekTimers
        /// completes, so a failed read still counts as loaded.
        /// </summary>
        private async Task LoadTimers()
        {
            if (!_isLoaded)
            {
                await GetWeekTimers(DeviceId);
                _isLoaded = true;
            }
        }

        /// <summary>
        /// Builds a fresh list on each call. If the read fails, the default schema fills the list.
        /// If the read succeeds but has no data, an error dialog shows and the list stays empty,
        /// which makes SaveTimers do nothing because it needs seven rows. The clock is read and the
        /// save button shown on every path.
        /// </summary>
        private async Task GetWeekTimers(int deviceId)
        {
            using (UserDialogs.Instance.Loading())
            {
                var timers = await _deviceService.GetAllWeekTimersAsync(deviceId);

                WeekTimers = new ObservableCollection<TellavioTimerDay>();

                if (timers.Type != ResultType.Success)
                {
                    // Create empty timer list
                    var listofGuiTimers = CreateEmptyWeekTimers();
                    foreach (var timer in listofGuiTimers)
                    {
                        WeekTimers.Add(timer);
                    }
                }
                else
                {
                    if (timers.Data != null)
                    { 
                        WeekTimers.Add(CreateDayTimer(AppLanguage.Monday,timers.Data.Monday1,timers.Data.Monday2));
                        WeekTimers.Add(CreateDayTimer(AppLanguage.Tuesday,timers.Data.Tuesday1,timers.Data.Tuesday2));
                        WeekTimers.Add(CreateDayTimer(AppLanguage.Wednesday,timers.Data.Wednesday1,timers.Data.Wednesday2));
                        WeekTimers.Add(CreateDayTimer(AppLanguage.Thursday,timers.Data.Thursday1,timers.Data.Thursday2));
                        WeekTimers.Add(CreateDayTimer(AppLanguage.Friday,timers.Data.Friday1,timers.Data.Friday2));
                        WeekTimers.Add(CreateDayTimer(AppLanguage.Saturday,timers.Data.Saturday1,timers.Data.Saturday2));
                        WeekTimers.Add(CreateDayTimer(AppLanguage.Sunday,timers.Data.Sunday1,timers.Data.Sunday2));
                    }
                    else
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, AppLanguage.ErrorGettingTimers);
                    
                }
                // The rows were added to a collection already assigned, so a new copy is assigned
                // here to raise the property change once with the full list.
                WeekTimers = new ObservableCollection<TellavioTimerDay>(WeekTimers);

                await GetClock(deviceId);
                SaveButtonVisible = true;
            }
        }

        /// <summary>
        /// Only a successful read updates Clock, the stored offset and ClockVisible; a failed read
        /// leaves the previous values and shows nothing.
        /// </summary>
        private async Task GetClock(int deviceId)
        {
            var res = await _deviceService.GetClockAsync(deviceId);
            if (res.Type == ResultType.Success)
            {
                // The device's UTC seconds are shown in the phone's local time, not in the
                // device's own offset; the offset only picks the time-zone name appended to the
                // text.
                DateTime dt = DateTimeOffset.FromUnixTimeSeconds(res.Data.UtcTime).DateTime.ToLocalTime();
                var displayTz = GetTimezoneDisplay(res.Data.TimeZoneOffset);
                Clock = dt.ToString(CultureInfo.CurrentUICulture) +  ". " + displayTz;
                _timeZoneOffset = res.Data.TimeZoneOffset;
                ClockVisible = true;
                await CheckClockAndDisplay(dt);
            }
        }


        /// <summary>
        /// Warns when the device clock and the phone clock differ by more than 10 minutes either
        /// way. For example, device 12:15 against phone 12:00 gives 15 minutes and a warning, while
        /// 12:08 gives none.
        /// </summary>
        private async Task CheckClockAndDisplay(DateTime mowerClock)
        {
            var timeSpan = mowerClock - DateTime.Now;
            if (Math.Abs(timeSpan.TotalMinutes) > 10)
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Clock, AppLanguage.ClockSyncWarning, DialogType.Warning);
        }

        /// <summary>
        /// Returns the display name of the system time zone whose current UTC offset equals the
        /// given seconds, or an empty string. If several zones share the offset, only one whose
        /// display name matches the phone's local zone is accepted. For example, 3600 matches many
        /// zones, so the name appears only when the phone itself is in one of them.
        /// </summary>
        private string GetTimezoneDisplay(int timeZoneOffset)
        {
            ReadOnlyCollection<TimeZoneInfo> localZones = TimeZoneInfo.GetSystemTimeZones();
            var timeZones = localZones.Where(x => (int) x.GetUtcOffset(DateTime.UtcNow).TotalSeconds == timeZoneOffset).ToList();
            TimeZoneInfo singleZone;
            if (timeZones.Count > 1)
            {
                var local = TimeZoneInfo.Local;
                // SingleOrDefault gives null when no candidate matches the local name, which leads
                // to the empty-string return below.
                singleZone = timeZones.SingleOrDefault(x => x.DisplayName == local.DisplayName);
            }
            else
            {
                if (timeZones.Count == 1)
                    singleZone = timeZones[0];
                else
                    return "";
            }

            if (singleZone != null)
                return singleZone.DisplayName;

            return "";
        }

        /// <summary>
        /// Needs at least seven rows; indexes 0 to 6 map to Monday through Sunday, in the same
        /// order GetWeekTimers fills them. Any failure result from the write shows an error dialog.
        /// </summary>
        private async void SaveTimers()
        {
            if (WeekTimers == null || WeekTimers.Count < 7)
                return;
            using (UserDialogs.Instance.Loading(AppLanguage.SavingTimers))
            {
                var week = new WeekTimers();
                
                var (timer1, timer2) = GetWeekTimer(WeekTimers[0]);
                week.Monday1 = timer1;
                week.Monday2 = timer2;

                (timer1, timer2) = GetWeekTimer(WeekTimers[1]);
                week.Tuesday1 = timer1;
                week.Tuesday2 = timer2;

                (timer1, timer2) = GetWeekTimer(WeekTimers[2]);
                week.Wednesday1 = timer1;
                week.Wednesday2 = timer2;

                (timer1, timer2) = GetWeekTimer(WeekTimers[3]);
                week.Thursday1 = timer1;
                week.Thursday2 = timer2;

                (timer1, timer2) = GetWeekTimer(WeekTimers[4]);
                week.Friday1 = timer1;
                week.Friday2 = timer2;

                (timer1, timer2) = GetWeekTimer(WeekTimers[5]);
                week.Saturday1 = timer1;
                week.Saturday2 = timer2;

                (timer1, timer2) = GetWeekTimer(WeekTimers[6]);
                week.Sunday1 = timer1;
                week.Sunday2 = timer2;

                var res = await _deviceService.SetAllWeekTimersAsync(DeviceId, week);
                if (res.Type != ResultType.Success)
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.SavingTimers, AppLanguage.SaveTimersError);
            }
        }


        /// <summary>
        /// Converts a row's start and stop times into a start hour and minute plus a length in
        /// minutes. For example, 08:30–10:00 gives StartHour 8, StartMinute 30 and LengthMinutes
        /// 90. The default 00:00–23:59 gives 1439.
        /// </summary>
        private (WeekTimer timer1, WeekTimer timer2) GetWeekTimer(TellavioTimerDay day)
        {
            var timer1 = new WeekTimer();
            timer1.IsEnabled = day.Timer1IsEnabled;
            timer1.StartHour = (byte) day.StartTime1.Hours;
            timer1.StartMinute = (byte) day.StartTime1.Minutes;
            var timeSpan = day.StopTime1.Subtract(day.StartTime1);
            timer1.LengthMinutes = (ushort) timeSpan.TotalMinutes;

            var timer2 = new WeekTimer();
            timer2.IsEnabled = day.Timer2IsEnabled;
            timer2.StartHour = (byte) day.StartTime2.Hours;
            timer2.StartMinute = (byte) day.StartTime2.Minutes;
            timeSpan = day.StopTime2.Subtract(day.StartTime2);
            timer2.LengthMinutes = (ushort) timeSpan.TotalMinutes;

            return (timer1, timer2);
        }

        /// <summary>
        /// Inverse of GetWeekTimer, where stop equals start plus length. For example, 08:30 plus 90
        /// minutes gives 10:00. Start 23:00 with 120 minutes gives a TimeSpan of 1.01:00, because
        /// nothing wraps at midnight.
        /// </summary>
        private TellavioTimerDay CreateDayTimer(string dayName, WeekTimer timer1, WeekTimer timer2)
        {
            var day = new TellavioTimerDay();
            day.WeekDay = dayName;
            day.Timer1IsEnabled = timer1.IsEnabled;
            day.Timer2IsEnabled = timer2.IsEnabled;

            var start1 = new TimeSpan(timer1.StartHour, timer1.StartMinute, 0);
            var length1 = TimeSpan.FromMinutes(timer1.LengthMinutes);
            var stop1 = length1.Add(start1);
            day.StartTime1 = start1;
            day.StopTime1 = stop1;

            var start2 = new TimeSpan(timer2.StartHour, timer2.StartMinute, 0);
            var length2 = TimeSpan.FromMinutes(timer2.LengthMinutes);
            var stop2 = length2.Add(start2);
            day.StartTime2 = start2;
            day.StopTime2 = stop2;
            // Marks the row as built from device data, unlike the default rows from
            // CreateEmptyWeekTimers, which leave IsLoaded unset.
            day.IsLoaded = true;
            return day;
        }

        /// <summary>
        /// Seven rows, Monday first, each with only timer 1 set to enabled from 00:00 to 23:59; the
        /// timer 2 fields are left at their initial values.
        /// </summary>
        private IEnumerable<TellavioTimerDay> CreateEmptyWeekTimers()
        {
            var mo = new TellavioTimerDay()
            {
                WeekDay = AppLanguage.Monday, StartTime1 = new TimeSpan(0, 0, 0), Timer1IsEnabled = true,
                StopTime1 = new TimeSpan(23, 59, 0)
            };
            var tu = new TellavioTimerDay()
            {
                WeekDay = AppLanguage.Tuesday, StartTime1 = new TimeSpan(0, 0, 0), Timer1IsEnabled = true,
                StopTime1 = new TimeSpan(23, 59, 0)
            };
            var we = new TellavioTimerDay()
            {
                WeekDay = AppLanguage.Wednesday, StartTime1 = new TimeSpan(0, 0, 0), Timer1IsEnabled = true,
                StopTime1 = new TimeSpan(23, 59, 0)
            };
            var th = new TellavioTimerDay()
            {
                WeekDay = AppLanguage.Thursday, StartTime1 = new TimeSpan(0, 0, 0), Timer1IsEnabled = true,
                StopTime1 = new TimeSpan(23, 59, 0)
            };
            var fr = new TellavioTimerDay()
            {
                WeekDay = AppLanguage.Friday, StartTime1 = new TimeSpan(0, 0, 0), Timer1IsEnabled = true,
                StopTime1 = new TimeSpan(23, 59, 0)
            };
            var sa = new TellavioTimerDay()
            {
                WeekDay = AppLanguage.Saturday, StartTime1 = new TimeSpan(0, 0, 0), Timer1IsEnabled = true,
                StopTime1 = new TimeSpan(23, 59, 0)
            };
            var su = new TellavioTimerDay()
            {
                WeekDay = AppLanguage.Sunday, StartTime1 = new TimeSpan(0, 0, 0), Timer1IsEnabled = true,
                StopTime1 = new TimeSpan(23, 59, 0)
            };

            var ret = new List<TellavioTimerDay>();

            ret.Add(mo);
            ret.Add(tu);
            ret.Add(we);
            ret.Add(th);
            ret.Add(fr);
            ret.Add(sa);
            ret.Add(su);

            return ret;
        }


        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                SetProperty(ref _isActive, value, nameof(IsActive));
                if (value)
                {
#pragma warning disable CS4014
                    if (_isLoaded == false)
                    {
                        // The load is queued on the main thread without awaiting it, so the
                        // IsActive setter returns at once. GetWeekTimers then replaces WeekTimers
                        // and shows dialogs from the UI thread.
                        Device.BeginInvokeOnMainThread(async () => { await LoadTimers(); });
                    }
#pragma warning restore CS4014
                }
                else
                {
                    CheckAndSaveSchedule();
                }
            }
        }

        private void CheckAndSaveSchedule()
        {
        }

        public event EventHandler IsActiveChanged;

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// A navigation parameter "Operation" equal to "SyncClock" sets the device clock right
        /// after arrival; the key here starts with a capital letter.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            var operation = "";

            if (parameters.TryGetValue("Operation", out operation))
            {
                if (operation == "SyncClock")
                    SetClock();
            }
        }

        /// <summary>
        /// Reads the device before the page appears; DeviceId stays 0 if no "deviceItem" parameter
        /// is passed.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("deviceItem"))
            {
                _deviceItem = (DeviceItem) parameters["deviceItem"];
                DeviceId = _deviceItem.DeviceId;
            }
        }
    }
}
