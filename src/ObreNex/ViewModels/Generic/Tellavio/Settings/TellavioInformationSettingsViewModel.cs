using ApplicationInterfaces.Repositories;
using ObreNex.Enums;
using ObreNex.Helpers;
using Acr.UserDialogs;

namespace ObreNex.ViewModels.Generic.Tellavio.Settings
{
    using System;
    using System.Threading.Tasks;
    using ApplicationInterfaces.Brandings;
    using ApplicationInterfaces.Services;
    using ApplicationModels.Enums;
    using ApplicationModels.Translation;
    using Prism;
    using Prism.Commands;
    using Prism.Navigation;
    using Xamarin.Forms;
    using ObreNex.ViewDTO;
    
    /// <summary>
    /// Shows the mower's versions and serial number. Also offers removing the device from the cloud
    /// and a PIN-guarded reset of user settings.
    /// </summary>
    public class TellavioInformationSettingsViewModel : BaseViewModel, IActiveAware, INavigationAware
    {
        private readonly IDeviceInformationService _informationService;
        private readonly IDeviceService _deviceService;
        private readonly IUserRepository _userRepository;
        private DeviceItem _deviceItem;
        private bool _isLoaded = false;
        private string _serialNumber;
        private string _mowerMainVersion;
        private string _mowerCuttingVersion;
        private bool _isActive;
        private string _model;
        
        /// <summary>
        /// Gets or sets the mower identifier.
        /// </summary>
        /// <value>The mower's identifier.</value>
        public int DeviceId { get; set; }
        
        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>The serial number.</value>
        public string SerialNumber
        {
            get => _serialNumber;
            set => SetProperty(ref _serialNumber,value);
        }

        /// <summary>
        /// Gets or sets the mower main version.
        /// </summary>
        /// <value>The mower's main version number.</value>
        public string MowerMainVersion
        {
            get => _mowerMainVersion;
            set => SetProperty(ref _mowerMainVersion, value);
        }

        /// <summary>
        /// Gets or sets the mower cutting version.
        /// </summary>
        /// <value>The mower's cutting version number.</value>
        public string MowerCuttingVersion
        {
            get => _mowerCuttingVersion;
            set => SetProperty(ref _mowerCuttingVersion,value);
        }

        /// <summary>
        /// Gets or sets the delete device command.
        /// </summary>
        /// <value>The delete device command.</value>
        public DelegateCommand DeleteDeviceCommand { get; }

        /// <summary>
        /// Gets or sets the factory reset command.
        /// </summary>
        /// <value>The factory reset command.</value>
        public DelegateCommand ResetUserSettingsCommond { get; }
        
        /// <summary>
        /// Gets or sets the color of the heading.
        /// </summary>
        /// <value>The color of the heading.</value>
        public Color HeadingColor { get; set; }
        
        /// <summary>
        /// Gets or sets the mower's big image.
        /// </summary>
        /// <value>The mower's big image.</value>
        public ImageSource MowerBigImage { get; set; }
        
        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>The model.</value>
        public string Model
        {
            get => _model;
            set => SetProperty(ref _model, value);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="T:ObreNex.ViewModels.Generic.Tellavio.Settings.TellavioInformationSettingsViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="informationService">Information service.</param>
        /// <param name="deviceService">Device service.</param>
        /// <param name="userRepository">User repository.</param>
        /// <param name="brandDesign">Brand design.</param>
        public TellavioInformationSettingsViewModel(INavigationService navigationService, 
            IDeviceInformationService informationService,
            IDeviceService deviceService,
            IUserRepository userRepository,
            IBrandDesign brandDesign) : base(navigationService)
        {
            _informationService = informationService;
            _deviceService = deviceService;
            _userRepository = userRepository;
            MowerBigImage = brandDesign.BigMowerImageSource;
            HeadingColor = brandDesign.HeaderColor;
            // Loading is driven by the IsActive setter. The handler attached here does nothing.
            IsActiveChanged += OnIsActiveChanged;
            DeleteDeviceCommand = new DelegateCommand(UnSubscribe);
            // This command only opens the PIN popup. The reset itself runs when navigation returns
            // with a "PinCode" parameter.
            ResetUserSettingsCommond = new DelegateCommand(ShowPinCodePopupPage);
        }

        /// <summary>
        /// Shows the pin code popup page.
        /// </summary>
        private void ShowPinCodePopupPage()
        {
            NavigateAsync("PinCodePopupPage");
        }

        /// <summary>
        /// Resets the user settings.
        /// </summary>
        /// <param name="pinCode">Pin code.</param>
        private async void ResetUserSettings(ushort pinCode)
        {
           // Both the transport result (Ok) and the device's ReturnCode.Ok are required. Otherwise
           // an error is shown and the rain sensor setting is kept. That setting is deleted only
           // after a successful reset.
           using (UserDialogs.Instance.Loading())
           {
                var res = await _deviceService.SetFactorySettingResetAsync(DeviceId,pinCode);
                if (res.Type != ApplicationModels.DataResult.ResultType.Ok || res.Data != ReturnCode.Ok)
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error,
                        AppLanguage.SettingResetUserSettingsError, DialogType.Error,
                        "OK", null, true);
                    return;
                }

                await _deviceService.DeleteRainSensorSetting(this.DeviceId);
           }
        }

        /// <summary>
        /// Raises the is active changed event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnIsActiveChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Removes the device from the cloud
        /// </summary>
        public async void UnSubscribe()
        {
            // Goes back only when the result Type is Ok. Any other result leaves the page open
            // with no dialog.
            var res=await _deviceService.UnsubscribeDeviceAsync(DeviceId,_userRepository.Uid);

            if (res.Type == ApplicationModels.DataResult.ResultType.Ok)
            {
              await _navigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// Gets the mower information.
        /// </summary>
        /// <returns>The mower's information.</returns>
        private async Task GetMowerInformation()
        {
            using (UserDialogs.Instance.Loading())
            {
                // The two version requests run one after the other. The serial line reads
                // _deviceItem, which must already be set from the "deviceItem" parameter.
                MowerMainVersion = $"{AppLanguage.MainApplication} : {await _informationService.GetRunningMainApplicationVersionAsync(DeviceId)}";
                MowerCuttingVersion = $"{AppLanguage.CuttingApplication} : {await _informationService.GetCuttingApplicationVersionAsync(DeviceId)}";
                SerialNumber = $"{AppLanguage.SerialNumber} : {_deviceItem.Sn}";
            }
            
            // Set only after all three values are filled. If loading throws, the flag stays false
            // and a later activation loads again.
            _isLoaded = true;
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:ObreNex.ViewModels.Generic.Tellavio.Settings.TellavioInformationSettingsViewModel"/> is active.
        /// </summary>
        /// <value><c>true</c> if is active; otherwise, <c>false</c>.</value>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                // The field is set without SetProperty and without raising IsActiveChanged. Each
                // activation while _isLoaded is false starts a new load.
                _isActive = value;
                if(value)
                    LoadInformation();
            }
        }

        /// <summary>
        /// Loads the information.
        /// </summary>
        public void LoadInformation()
        {
            if(!_isLoaded)
            {
                Device.BeginInvokeOnMainThread(async () => {                
                    await GetMowerInformation();
                });
            }
        }

        /// <summary>
        /// Occurs when is active changed.
        /// </summary>
        public event EventHandler IsActiveChanged;
        
        /// <summary>
        /// Raises the navigating to event.
        /// </summary>
        /// <param name="parameters">Navigation Parameters</param>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
            // DeviceId and _deviceItem come only from this parameter. Without it, service calls
            // use device id 0.
            if (parameters.ContainsKey("deviceItem"))
            {
                _deviceItem = (DeviceItem) (parameters["deviceItem"]);
                DeviceId = _deviceItem.DeviceId;
            }

            if (parameters.ContainsKey("PinCode"))
            {
                // "PinCode" arrives as a string, unlike the boxed ushort "pinCode" used by the
                // geofence page. It must be a decimal number from 0 to 65535, for example "1234".
                // Otherwise ushort.Parse throws FormatException or OverflowException.
                ushort pinCode = ushort.Parse((string)parameters["PinCode"]);
                ResetUserSettings(pinCode);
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
    }
}
