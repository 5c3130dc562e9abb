using System;
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Services;
using ObreNex.Enums;
using ObreNex.Helpers;
using Acr.UserDialogs;
using ApplicationModels.Translation;
using ObreNex.ViewDTO;
using Prism;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace ObreNex.ViewModels.Generic.Tellavio.Settings
{
    /// <summary>
    /// Tellavio gps settings view model.
    /// </summary>
    public class TellavioGpsSettingsViewModel : BaseViewModel, INavigationAware, IActiveAware
    {
        private readonly IDeviceInformationService _informationService;
        private DeviceItem _deviceItem;
        private string _gpsNotAvailableText;
        private bool _gpsNotAvailable;
        private bool _gpsAvailable;
        private string _gpsHeading;
        private Map _map;
        private bool _isActive;
        private bool _isLoaded = false;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ObreNex.ViewModels.Generic.Tellavio.Settings.TellavioGpsSettingsViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="informationService">Information service.</param>
        /// <param name="brandDesign">Brand design.</param>
        public TellavioGpsSettingsViewModel(INavigationService navigationService,
            IDeviceInformationService informationService,
            IBrandDesign brandDesign) : base(navigationService)
        {
            _informationService = informationService;
            HeadingColor = brandDesign.HeaderColor;
        }
        
        /// <summary>
        /// Gets or sets the color of the heading.
        /// </summary>
        /// <value>The color of the heading.</value>
        public Color HeadingColor { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:ObreNex.ViewModels.Generic.Tellavio.Settings.TellavioGpsSettingsViewModel"/> gps available.
        /// </summary>
        /// <value><c>true</c> if gps available; otherwise, <c>false</c>.</value>
        public bool GpsAvailable
        {
            get => _gpsAvailable;
            set => SetProperty(ref _gpsAvailable, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:ObreNex.ViewModels.Generic.Tellavio.Settings.TellavioGpsSettingsViewModel"/> gps not available.
        /// </summary>
        /// <value><c>true</c> if gps not available; otherwise, <c>false</c>.</value>
        public bool GpsNotAvailable
        {
            get => _gpsNotAvailable;
            set => SetProperty(ref _gpsNotAvailable, value);
        }

        /// <summary>
        /// Gets or sets the gps not available text.
        /// </summary>
        /// <value>The gps not available text.</value>
        public string GpsNotAvailableText
        {
            get => _gpsNotAvailableText;
            set => SetProperty(ref _gpsNotAvailableText, value);
        }

        /// <summary>
        /// Sets the gps available status.
        /// </summary>
        /// <param name="isAvailable">If set to <c>true</c> is available.</param>
        private void SetGpsAvailable(bool isAvailable)
        {
            // Keeps the two flags opposite so exactly one of the map or the not available text is
            // shown.
            GpsAvailable = isAvailable;
            GpsNotAvailable = !isAvailable;       
        }

        
        /// <summary>
        /// Gets or sets the map.
        /// </summary>
        /// <value>The map.</value>
        public Map Map
        {
            get => _map;
            set => SetProperty(ref _map, value);
        }

        /// <summary>
        /// Gets or sets the gps heading.
        /// </summary>
        /// <value>The gps heading.</value>
        public string GpsHeading
        {
            get => _gpsHeading;
            set => SetProperty(ref _gpsHeading,value);
        }

        /// <summary>
        /// Inits the gps position.
        /// </summary>
        private async void InitGpsPos()
        {
            // The loading dialog stays up across the await and closes when this block ends, on
            // both branches.
            using (var loading = UserDialogs.Instance.Loading())
            {
                // Both texts and the available state are set before the request, so the page shows
                // the map area and heading while the position loads.
                SetGpsAvailable(true);
                GpsHeading = AppLanguage.TellavioSettingGpsHeading;
                GpsNotAvailableText = AppLanguage.TellavioSettingGpsDataNotAvailable;

                // Uses the DeviceId copied in OnNavigatingTo, so navigation must supply the device
                // item before the page is activated.
                var res = await _informationService.GetGpsPositionForMowerAsync(DeviceId);
                // A position with both coordinates within 0.0001 degrees of zero counts as no fix;
                // for example (0.00005, -0.00003) shows the not available text, while (0.00005,
                // 12.3) still draws the map.
                if (Math.Abs(res.latitude) < 0.0001 && Math.Abs(res.longitude) < 0.0001)
                {
                    SetGpsAvailable(false);
                }
                else
                {
                    // The span is 0.005 degrees of latitude and of longitude, centred on the
                    // reported position.
                    var mapSpan = new MapSpan(new Position(res.latitude,res.longitude),0.005,0.005);
                    Map = new Map(mapSpan);
                    Map.MapType = MapType.Satellite;
                    Map.Pins.Clear();
                    Map.Pins.Add(new Pin()
                    {
                        Type = PinType.SearchResult,
                        Position = new Position(res.latitude,res.longitude),
                        Label = _deviceItem.Name
                    });
                    // Set only on success, so the page never skips a retry after a failed load.
                    _isLoaded = true;
                }
            }
        }
        
        /// <summary>
        /// Raises the navigated from event.
        /// </summary>
        /// <param name="parameters">Navigation Parameters</param>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }
        
        /// <summary>
        /// Raises the navigated to event.
        /// </summary>
        /// <param name="parameters">Navigation Parameters</param>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            
        }

        /// <summary>
        /// Raises the navigating to event.
        /// </summary>
        /// <param name="parameters">Navigation Parameters</param>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
            // Without a device item parameter, the item and DeviceId keep their previous values.
            if (parameters.ContainsKey("deviceItem"))
            {
                _deviceItem = (DeviceItem)parameters["deviceItem"];
                DeviceId = _deviceItem.DeviceId;
                
                
                
            }
        }
        
        /// <summary>
        /// Gets or sets the mower identifier.
        /// </summary>
        /// <value>The mower identifier.</value>
        public int DeviceId { get; set; }
        
        
        
        
        /// <summary>
        /// Loads the position the first time the tab becomes active; later activations reuse the
        /// map. Because the loaded flag is set only after a usable position, a missing position is
        /// fetched again on the next activation.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                if(value)
                    if (!_isLoaded)
                        InitGpsPos();
            }
        }

        public event EventHandler IsActiveChanged;
    }
}
