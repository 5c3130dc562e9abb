/*
 * Backs a GPS tab that shows where a battery device was last reported. OnNavigatingTo looks up the
 * device by its "macAddress" parameter in DeviceManager and calls ShowMapView. ShowMapView fetches
 * the device geography on a pool thread, then on the main thread either pins the reported position
 * with date and time text or shows a wide default map. The page becoming active triggers a
 * location-permission check whose warning appears at most once per instance. A MessagingCenter
 * subscription copies the shared tool images from BleTabSettingPageViewModel into ToolsList.
 */
using System;
using System.Collections.ObjectModel;
using ApplicationInterfaces.Services;
using ApplicationModels.Models;
using ApplicationModels.Models.Device_BLE;
using ApplicationModels.Translation;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using BleAgent;
using BleAgent.Log;
using ObreNex.ViewDTO.BleDeviceItem;
using ObreNex.Constants;
using ApplicationInterfaces.Repositories;
using System.Threading.Tasks;
using ApplicationModels.DataResult;
using ApplicationModels.Enums;
using ObreNex.Helpers;
using ObreNex.Enums;
using Prism;
using Prism.Navigation;
using BleAgent.Models;

namespace ObreNex.ViewModels.Generic.Ble.Settings
{
    public class BleTabGpsPageViewModel : BaseViewModel, INavigationAware, IActiveAware
    {
        private readonly IBleDeviceService _deviceService;
        private readonly IUserRepository _userRepository;
        private readonly IBleBatteryRepository _bleBatteryRepository;
        /// <summary>
        /// Stays null when no "macAddress" parameter arrives or DeviceManager has no match;
        /// ShowMapView then shows the default map.
        /// </summary>
        private MyBatteryDevice device;
        Map _map;
        string _mydate;
        string _myTime;
        ObservableCollection<BleToolsImgItem> _toolsList;

        /// <summary>
        /// Centre of the fallback map, always shown with the 17-degree span below.
        /// </summary>
        private Position POSITION_DEFAULT = new Position(52.532008, 13.460628);
        /// <summary>
        /// Span in degrees used with MapSpan when zooming onto a real reported position, much
        /// tighter than the fallback span.
        /// </summary>
        private double DEFAULT_DEGREES = 0.005;
        private double DEFAULT_DEGREES_HAVE_NOT_Position = 17;

        public Map Map
        {
            get { return _map; }
            set { SetProperty(ref _map, value); }
        }

        public string MyDate
        {
            get { return _mydate; }
            set { SetProperty(ref _mydate, value); }
        }

        public string MyTime
        {
            get { return _myTime; }
            set { SetProperty(ref _myTime, value); }
        }

        public ObservableCollection<BleToolsImgItem> ToolsList
        {
            get { return _toolsList; }
            set
            {
                SetProperty(ref _toolsList, value);
            }
        }

        /// <summary>
        /// Set when the permission warning is shown and never cleared here, so later activations
        /// skip the check.
        /// </summary>
        bool _isPermissionAlertShow = false;

        public BleTabGpsPageViewModel(INavigationService navigationService, IBleDeviceService deviceService,
                                      IUserRepository userRepository, IBleBatteryRepository bleBatteryRepository) : base(navigationService)
        {
            _deviceService = deviceService;
            _userRepository = userRepository;
            _bleBatteryRepository = bleBatteryRepository;

            ToolsList = new ObservableCollection<BleToolsImgItem>();
            // Each message appends every item of the static list on the main thread without
            // clearing ToolsList, so a repeated message adds the items again.
            MessagingCenter.Subscribe<object>(this, MessageCenterMessageNames.MESSAGE_SET_TOOLSLIST_DATA, (obj) => {
                foreach (var item in BleTabSettingPageViewModel.bleToolsImgs)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ToolsList.Add(item);
                    });
                }
            });
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {

        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("macAddress"))
            {
                string macAddress = (string)parameters["macAddress"];
                device = DeviceManager.GetInstance().GetDevice(macAddress);
            }

            ShowMapView();
        }

        private async void CheckPermission()
        {
            // Returns before the permission check once a warning has already been shown.
            if (_isPermissionAlertShow) return;
            bool permissionResult = await PermissionsHelper.CheckLocationPermission();
            if (!permissionResult)
            {
                _isPermissionAlertShow = true;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.TellavioChooseMethodWarning,
                                                    AppLanguage.PermissionLocationError, DialogType.Warning, "OK");
                });
            }
        }

        private void ShowMapView()
        {
            // The service call runs off the UI thread; the Map and text properties are only set
            // inside BeginInvokeOnMainThread.
            Task.Run(async () => {
                var result = device == null ? null : await _deviceService.GetDeviceGeography(device.DeviceID);
                Device.BeginInvokeOnMainThread(() =>
                {
                    // With a null device the result is null, so result?.Type is null, which is not
                    // Success and selects the default map.
                    if(result?.Type != ApplicationModels.DataResult.ResultType.Success)
                    {
                        SetDefaultMap();
                    }
                    else
                        SetLatestGPSPosition(result.Data);
                });

            });
        }

        private void SetLatestGPSPosition(DeviceGeographyResponse response)
        {
            try
            {
                Position position = new Position(response.Latitude, response.Longitude);
                InitMap(position);
                // The trailing "Z" is replaced by the literal "+8:00" before Convert.ToDateTime
                // parses it. InitMap has already run, so a parse failure is caught and logged
                // while the pinned map stays and the old date and time text remains.
                SetDateTimeStr(Convert.ToDateTime(response.UpdateTime.Replace("Z", "+8:00")));
            }
            catch (Exception ex)
            {
                MyLog.ShowLine(ex.ToString());
            }


        }

        private void SetDefaultMap()
        {
            var mapSpan = new MapSpan(new Position(POSITION_DEFAULT.Latitude, POSITION_DEFAULT.Longitude), DEFAULT_DEGREES_HAVE_NOT_Position, DEFAULT_DEGREES_HAVE_NOT_Position);
            // Each call assigns a new Map instance instead of changing the old one, so SetProperty
            // raises a change notification for Map.
            Map = new Xamarin.Forms.Maps.Map(mapSpan);
            Map.MapType = MapType.Satellite;
        }

        private void InitMap(Position position)
        {
            var mapSpan = new MapSpan(new Position(position.Latitude, position.Longitude), DEFAULT_DEGREES, DEFAULT_DEGREES);

            Map = new Xamarin.Forms.Maps.Map(mapSpan);
            Map.MapType = MapType.Satellite;
            Map.Pins.Clear();
            // A single pin with an empty label marks the reported position at the centre of the
            // span.
            Map.Pins.Add(new Pin
            {
                Type = PinType.Place,
                Position = new Position(position.Latitude, position.Longitude),
                Label = ""
            });
        }

        private void SetDateTimeStr(DateTime preDateTime)
        {
            MyDate = string.Format("Date:{0}", preDateTime.ToString("yyyy-MM-dd"));
            // Uses a 24-hour clock, so 2:05 pm becomes "Time:14:05".
            MyTime = string.Format("Time:{0}", preDateTime.ToString("HH:mm"));
        }

        #region inactive

        public event EventHandler IsActiveChanged;

        bool _isActive;
        /// <summary>
        /// Fires no IsActiveChanged event. Becoming active starts CheckPermission without awaiting
        /// it; becoming inactive only stores the flag.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                if (value)
                {
                    CheckPermission();
                }

            }
        }

        #endregion
    }
}
