namespace ObreNex.ViewModels.Generic.Tellavio.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using ApplicationInterfaces.Brandings;
    using ApplicationInterfaces.Services;
    using Acr.UserDialogs;
    using Enums;
    using Helpers;
    using Prism.Commands;
    using Prism.Navigation;
    using Xamarin.Forms;
    using Xamarin.Forms.Maps;
    using ApplicationModels.DataResult;
    using ApplicationModels.Enums;
    using ApplicationModels.Translation;
    using ObreNex.ViewDTO;

    
    /// <summary>
    /// Geofencing view model.
    /// </summary>
    public class GeofencingViewModel : BaseViewModel, INavigationAware
    {
        private Position _position;
        private int _maxRadius;
        private int _minRadius;
        private bool _isMowerLocAvail;
        private bool _isGeofenceEnabled;
        private string _longitud;
        private string _latitud;
        private MapType _typeOfMap;
        private int _circleRadius;
        private int _pinPosition;
        private readonly IDeviceService _deviceService;
        private readonly IDeviceInformationService _informationService;
        private DeviceItem _deviceItem;
        private bool _isDirty = false;
        private static bool _radiusTimer1GateKeeper;
        private static int _radiusTimer1LastValue;
        private System.Timers.Timer _eventDispatcher1;
        /// <summary>
        /// PIN taken from the "pinCode" navigation parameter and sent along with the geofence
        /// center point.
        /// </summary>
        private ushort _pinCode;
        private bool _canCenterOnDevice;
        
        /// <summary>
        /// Gets or sets the maximum radius.
        /// </summary>
        public int MaxRadius
        {
            get => _maxRadius;
            set => SetProperty(ref _maxRadius, value);
        }

        /// <summary>
        /// Gets or sets the minimum radius.
        /// </summary>
        public int MinRadius
        {
            get => _minRadius;
            set => SetProperty(ref _minRadius, value);
        }

        /// <summary>
        /// Determines whether a mower's position is available.
        /// </summary>
        /// <value><c>true</c> if is mower's loc avail; otherwise, <c>false</c>.</value>
        public bool IsMowerLocAvail
        {
            get => _isMowerLocAvail;
            set => SetProperty(ref _isMowerLocAvail, value);
        }

        /// <summary>
        /// Determines whether this <see cref="T:ObreNex.ViewModels.Generic.Tellavio.Settings.GeofencingViewModel"/> is geofence enabled.
        /// </summary>
        /// <value><c>true</c> if is geofence enabled; otherwise, <c>false</c>.</value>
        public bool IsGeofenceEnabled
        {
            get => _isGeofenceEnabled;
            set => SetProperty(ref _isGeofenceEnabled, value);
        }

        /// <summary>
        /// Gets or sets the longitude.
        /// </summary>
        /// <value>The longitude.</value>
        public string Longitude
        {
            get => _longitud;
            set => SetProperty(ref _longitud, value);
        }

        /// <summary>
        /// Gets or sets the latitude.
        /// </summary>
        /// <value>The latitude.</value>
        public string Latitude
        {
            get => _latitud;
            set => SetProperty(ref _latitud, value);
        }

        /// <summary>
        /// Gets or sets the type of the map.
        /// </summary>
        /// <value>The type of the map.</value>
        public MapType TypeOfMap
        {
            get => _typeOfMap;
            set => SetProperty(ref _typeOfMap, value);
        }

        /// <summary>
        /// Gets or sets the circle radius.
        /// </summary>
        /// <value>The circle radius.</value>
        public int CircleRadius
        {
            get => _circleRadius;
            set => SetProperty(ref _circleRadius, value);
        }
        
        /// <summary>
        /// Gets or sets the pin position.
        /// </summary>
        /// <value>The pin position.</value>
        public Position PinPosition
        {
            get => _position;
            set => SetProperty(ref _position, value);
        }

        /// <summary>
        /// Gets or sets the mower identifier.
        /// </summary>
        /// <value>The mower's identifier.</value>
        private int DeviceId { get; set; }
        
        /// <summary>
        /// Gets or sets the center on device.
        /// </summary>
        /// <value>The center on device.</value>
        public DelegateCommand CenterOnDevice { get; }
        public DelegateCommand<Position> MapTapped { get; }
        private bool _isLoading = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ObreNex.ViewModels.Generic.Tellavio.Settings.GeofencingViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="deviceService">Device service.</param>
        /// <param name="informationService">Information service.</param>
        /// <param name="brand">Brand.</param>
        public GeofencingViewModel(INavigationService navigationService,
            IDeviceService deviceService, 
            IDeviceInformationService informationService,
            IBrandDesign brand) : base(navigationService)
        {
            _informationService = informationService;
            _deviceService = deviceService;
            _navigationService = navigationService;
            HeaderColor = brand.HeaderColor;
            TypeOfMap = MapType.Satellite;
            PageTitle = "Geofence";
            // This command sends the current geofence center point to the device with the stored
            // PIN, behind a saving indicator.
            CenterOnDevice = new DelegateCommand(SetGeofenceData);
            // Taps are dropped until the initial centering and InitGeofence have finished. This
            // stops a tap from being overwritten by the initial mower position.
            MapTapped = new DelegateCommand<Position>(async position =>
            {
                if (!_isLoading)
                    await MovePinAndCircle(position);
            });
        }

        private async void SetGeofenceData()
        {
            using (UserDialogs.Instance.Loading(AppLanguage.SavingSettings))
            {
                await SetGeofenceCenterPoint();
            }
        }
        
        /// <summary>
        /// Gets or sets the color of the header.
        /// </summary>
        /// <value>The color of the header.</value>
        public Color HeaderColor { get; set; }

        /// <summary>
        /// Inits the geofence.
        /// </summary>
        /// <returns>The geofence.</returns>
        private async Task InitGeofence()
        {
            // Resets the radius to 500 and places the pin at the mower's reported position.
            CircleRadius = 500;
            PinPosition = await GetMowerLocation();
            await MovePinAndCircle(PinPosition);
         }
        
        /// <summary>
        /// Dos the center on device.
        /// </summary>
        /// <returns>The center on device.</returns>
        private async Task DoCenterOnDevice()
        {
            await MovePinAndCircleToDeviceLocation();
        }
        
        /// <summary>
        /// Moves the pin and circle to device location.
        /// </summary>
        /// <returns>The pin and circle to device location.</returns>
        private async Task<bool> MovePinAndCircleToDeviceLocation()
        {
            return await MovePinAndCircle(await GetMowerLocation());
        }

        private async Task<Position> GetMowerLocation()
        {
            var res = await _informationService.GetGpsPositionForMowerAsync(DeviceId);
            // A position within 0.0001 degrees of 0,0 on both axes counts as no fix. For example,
            // (0.00005, -0.00003) sets IsMowerLocAvail to false and returns (0, 0).
            if (Math.Abs(res.latitude) < 0.0001 && Math.Abs(res.longitude) < 0.0001)
            {
                IsMowerLocAvail = false;
                return new Position(0.00, 0.00);
            }

            IsMowerLocAvail = true;
            return new Position(res.latitude, res.longitude);
        }
        
        /// <summary>
        /// Moves the pin and circle.
        /// </summary>
        /// <returns>The pin and circle.</returns>
        /// <param name="newPos">New position.</param>
        private async Task<bool> MovePinAndCircle(Position newPos)
        {
            // Any exception from the property update is written to the console and rethrown
            // unchanged.
            try
            {
                PinPosition = newPos;
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Sends a centerpoint to our mower
        /// </summary>
        /// <returns>Task.</returns>
        private async Task<bool> SetGeofenceCenterPoint()
        {
            // Checks run in order. A transport failure (Type not Ok) comes first, then a rejected
            // PIN (UserAccessControlError), then any other code that isn't Success. Each shows its
            // own dialog and returns false.
            var res = await _deviceService.SetGeofenceCenterPoint(DeviceId, _pinCode);

            if (res.Type != ResultType.Ok)
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.ErrorLoadSettings,
                    BundleErrors(res.Errors), DialogType.Error,
                    "OK", null, true);
                return false;
            }

            if (res.Data == ReturnCode.UserAccessControlError)
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error,
                    AppLanguage.WrongPinCode, DialogType.Error,
                    "OK", null, true);
                return false;
            }

            if (res.Data != ReturnCode.Success)
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error,
                    AppLanguage.SettingSetGeofenceCenterPointError, DialogType.Error,
                    "OK", null, true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null list gives a fixed text. Otherwise the messages are joined with newlines, for
        /// example ["a","b"] becomes "a\nb". Aggregate without a seed throws
        /// InvalidOperationException on an empty sequence.
        /// </summary>
        private string BundleErrors(IEnumerable<string> errors)
        {
            if (errors is null)
                return "no error description available";
            return errors.Aggregate((a, b) => a + Environment.NewLine + b);
        }

        /// <summary>
        /// Raises the navigated from event.
        /// </summary>
        /// <param name="parameters">Navigation Parameters</param>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The previous page gets a "refresh" key only when _isDirty is set.
            if (_isDirty)
                parameters.Add("refresh",null);
        }
     
        
        /// <summary>
        /// Raises the navigated to event.
        /// </summary>
        /// <param name="parameters">Navigation Parameters</param>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // "deviceItem" must come together with "pinCode" as a boxed ushort. A missing key or
            // another type makes the indexer or the cast throw.
            if (parameters != null)
            {
                if (parameters.ContainsKey("deviceItem"))
                {
                    _deviceItem = (DeviceItem) (parameters["deviceItem"]);
                    _pinCode = (ushort) parameters["pinCode"];
              
                    DeviceId = _deviceItem.DeviceId;
                    // Centering runs first, then InitGeofence fetches the position again and sets
                    // the radius. Only after both are done does _isLoading allow map taps.
                    Device.BeginInvokeOnMainThread(async () => {
                     await DoCenterOnDevice();
                     await InitGeofence();
                     _isLoading = false;
                    });
                }
            }
            else
            {    
                // This dialog appears only for null parameters. Parameters without "deviceItem"
                // leave the page unloaded with taps still ignored.
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error,
                    "No deviceId provided", DialogType.Error,
                    "OK", null, true);
            }
        }

        /// <summary>
        /// Raises the navigating to event.
        /// </summary>
        /// <param name="parameters">Navigation Parameters</param>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
          
        }
    }
}
