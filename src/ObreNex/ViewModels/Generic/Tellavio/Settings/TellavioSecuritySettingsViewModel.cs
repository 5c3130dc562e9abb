/*
 * Drives a page that switches a device's pin-code protection and geofence protection and changes
 * its pin code. Nothing loads until a pin is known. OnNavigatedTo opens PinCodePopupPage when no
 * pin is stored, and when the popup returns a "PinCode" it reads the security flags with that pin.
 * The two bool properties then save through IDeviceService when the user toggles them. _isLoading
 * and the two _init flags keep the values written during loading from being sent back to the
 * device.
 */
using ApplicationInterfaces.Brandings;
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Enums;
using ApplicationModels.Translation;
using ObreNex.Enums;
using ObreNex.ViewDTO;
using ObreNex.Helpers;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.Tellavio.Settings
{
    /// <summary>
    /// View model for the Tellavio security settings (pin code protection, geo fence protection).
    /// </summary>
    /// <seealso cref="ObreNex.ViewModels.Generic.BaseViewModel" />
    public class TellavioSecuritySettingsViewModel: BaseViewModel, INavigatedAware
    {
        private readonly IDeviceService _deviceService;

        /// <summary>
        /// Set once from the branding's header color in the constructor; it has no change
        /// notification.
        /// </summary>
        public Color HeadingColor { get; set; }

        #region pinCode
        /// <summary>
        /// Pin used to authorise every device call; 0 means no pin is known yet, which is the value
        /// that makes OnNavigatedTo show the pin popup.
        /// </summary>
        private ushort _pinCode;
        private bool _isPinProtection;
        private int _deviceId;
        private bool _isGeofenceProtection;
        /// <summary>
        /// True while LoadSecurityLevels assigns the properties, so their setters skip saving; on
        /// success OnNavigatedTo clears it after the load.
        /// </summary>
        private bool _isLoading;
        private DeviceItem _deviceItem;
        private bool _initGeofenseSetting;
        private bool _initPinSetting;


        public DelegateCommand ChangePinCommand { get; }
        public DelegateCommand ShowGeofenceCommand { get; }

        #endregion

        public TellavioSecuritySettingsViewModel(INavigationService navigationService, IDeviceService deviceService,IBrandDesign branding)
            : base(navigationService)
        {
            _deviceService = deviceService;
            PageTitle = AppLanguage.SecuritySettings;

            ChangePinCommand = new DelegateCommand(ChangePinCode);
            ShowGeofenceCommand = new DelegateCommand(ShowGeofence);

            
            HeadingColor = branding.HeaderColor;
        }

        /// <summary>
        /// Passes the device and the current pin so the geofencing page can call the device with
        /// the same pin.
        /// </summary>
        private void ShowGeofence()
        {
            var parameters = new NavigationParameters();
            parameters.Add("deviceItem",_deviceItem);
            parameters.Add("pinCode", _pinCode);
            NavigateAsync("GeofencingPage",parameters);
        }

        /// <summary>
        /// Gets or sets a value indicating whether pin code protection is on.
        /// </summary>
        public bool IsPinProtection
        {
            get { return _isPinProtection; }
            set
            {
                // Saving starts only when not loading and after the first assignment outside
                // loading, which only sets _initPinSetting. SavePinProtection is started without
                // being awaited, so the setter returns before the device answers.
                SetProperty(ref _isPinProtection, value);
                if (_isLoading == false)
                {
                    if (_initPinSetting)
                        SavePinProtection(value);
                    else
                        _initPinSetting = true; // some ugly init trick, but required to avoid resetting the 
                    // field value received from mower to default or loaded setting
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether geo fence protection is on.
        /// </summary>
        public bool IsGeofenceProtection
        {
            get { return _isGeofenceProtection; }
            set
            {
                // Same guard as IsPinProtection, using _initGeofenseSetting; the first assignment
                // outside loading only arms the flag.
                SetProperty(ref _isGeofenceProtection, value);
                if (_isLoading == false)
                {
                    if (_initGeofenseSetting)
                        SaveGeofenceProtection(value);
                    else
                        _initGeofenseSetting = true; // some ugly init trick, but required to avoid resetting the 
                        // field value received from mower to default or loaded setting
                }
            }
        }

        /// <summary>
        /// Two failure cases show the same pin-code error text. A failed call shows it under an
        /// Error title, and a successful call whose Data is non-zero shows it under the security
        /// settings title.
        /// </summary>
        private async Task SavePinProtection(bool value)
        {
            using (UserDialogs.Instance.Loading(AppLanguage.SavingSettings))
            {
                var res = await _deviceService.SetPinProtectionSetting(_deviceId, value, _pinCode);

                if (res.Type != ResultType.Success)
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, AppLanguage.SettingSetPincodeError);
                else
                {
                    if (res.Data != 0)
                    {
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.SecuritySettings,
                            AppLanguage.SettingSetPincodeError);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the security level byte with the stored pin. Bit 0 is pin protection and bit 3 is
        /// geofence protection, so a value of 9 (binary 1001) turns both on and 1 turns on only the
        /// pin. On success both _init flags are set, so the next user toggle saves at once.
        /// </summary>
        private async Task LoadSecurityLevels()
        {
            _isLoading = true;
            using (UserDialogs.Instance.Loading())
            {
                var res = await _deviceService.GetSecurityLevelAsync(_deviceId, _pinCode);

                if (res.Type == ResultType.Success)
                {
                    IsPinProtection = IsBitSet((byte)res.Data, 0);
                    IsGeofenceProtection = IsBitSet((byte)res.Data, 3);
                    _initPinSetting = true;
                    _initGeofenseSetting = true;
                }
                else
                {
                    // A missing or malformed pin only ends loading, without showing a message.
                    if (res.Type == ResultType.PinInWrongFormat || res.Type == ResultType.MissingPin)
                    {
                        _isLoading = false;
                    }
                    else if (res.Type == ResultType.WrongPinCode)
                    {
                        _isLoading = false;
                        // A wrong pin resets the stored pin to 0 and shows a warning.
                        _pinCode = 0;
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.SecuritySettings,
                            AppLanguage.WrongPinCode);
                    }
                    else
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.SecuritySettings, AppLanguage.ErrorLoadSettings);
                }
            }
        }

        /// <summary>
        /// Tests a single bit; for example b = 8 and pos = 3 gives 8 &amp; 8, which is non-zero, so
        /// the result is true.
        /// </summary>
        private bool IsBitSet(byte b, int pos)
        {
            return (b & (1 << pos)) != 0;
        }

        private async Task SaveGeofenceProtection(bool value)
        {
            // With no known pin the toggle changes only the displayed value and nothing is sent.
            if (_pinCode != 0)
            {
                using (UserDialogs.Instance.Loading(AppLanguage.SavingSettings))
                {
                    var res = await _deviceService.SetGeofenceUseSettingAsync(_deviceId, value, _pinCode);

                    if (res.Type != ResultType.Success)
                    {
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.SecuritySettings, AppLanguage.SettingSetGeofenceError);
                    }
                    else
                    {
                        if (res.Data != ReturnCode.Success)
                        {
                            await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.SecuritySettings,
                                AppLanguage.SettingSetGeofenceError);
                        }
                    }
                }

            }
        }


        /// <summary>
        /// The "changePinOperation" tag is the value OnNavigatedTo matches when the popup returns,
        /// and that match leads to SaveNewPinCode.
        /// </summary>
        public void ChangePinCode()
        {
            var parameters = new NavigationParameters();
            parameters.Add("repeatInput", true);
            parameters.Add("operation", "changePinOperation");
            _navigationService.NavigateAsync("PinCodePopupPage",parameters);
        }


        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Dispatches on the "operation" parameter. "changePinOperation" carries a new pin to save,
        /// and "changePinOperationMessage" marks a return from a result dialog, which is ignored.
        /// Otherwise the page is arriving or the pin popup is returning. Exceptions are caught and
        /// written to the console, including those from parsing the pin.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            { 
                parameters.TryGetValue("operation", out string operation);
                if (operation=="changePinOperation")
                {
                    await SaveNewPinCode((string)parameters["PinCode"]);
                }
                else if (operation=="changePinOperationMessage")
                {
                    // ignore message result from change pin operation
                }
                else
                { 
                    if (parameters.ContainsKey("deviceItem"))
                    {
                        _deviceItem = (DeviceItem) parameters["deviceItem"];
                        _deviceId = _deviceItem.DeviceId;
                    }

                    if (parameters.ContainsKey("PinCode"))
                    {
                        // ushort.Parse throws for text that is not a number or is above 65535; the
                        // catch below handles that case, so no load happens.
                        _pinCode = ushort.Parse((string) parameters["PinCode"]);
                        await LoadSecurityLevels();
                        _isLoading = false;
                    }
                    else
                    {
                        if (parameters.ContainsKey("isCanceled"))
                        {
                            // The pin popup was cancelled, so the page closes instead of staying
                            // open without a pin.
                            _navigationService.GoBackAsync();
                        }
                        else
                        {
                            // on initial call, not yet loaded - show pin code popup
                            if (_pinCode == 0)
                            {
                                ShowPinCodePopup();    
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }


        /// <summary>
        /// Sends the current pin as text along with the new one. The stored pin changes only when
        /// both the call and its return code succeed. The result dialogs carry the
        /// "changePinOperationMessage" tag that OnNavigatedTo ignores on return.
        /// </summary>
        private async Task SaveNewPinCode(string newPinCode)
        {
            var res = await _deviceService.ChangePinCodeAsync(_deviceId,_pinCode.ToString(),newPinCode);
            if (res.Type == ResultType.Success)
            {
                if (res.Data == ReturnCode.Success)
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.ChangePinCode, AppLanguage.ChangePinCodeOK,
                        DialogType.Information, AppLanguage.OK, "changePinOperationMessage"); 
                    _pinCode = Convert.ToUInt16(newPinCode);
                }
                else
                {
                    
                    // display pin code change error
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.ChangePinCode, AppLanguage.SettingSetPincodeError,"changePinOperationMessage");
                }
            }
            else
            {
                // display pin code change error
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.ChangePinCode, res.Errors.FirstOrDefault(), "changePinOperationMessage");
            }
            
        }


        /// <summary>
        /// Opens the popup without parameters; its "PinCode" or "isCanceled" result reaches
        /// OnNavigatedTo.
        /// </summary>
        private void ShowPinCodePopup()
        {
            NavigateAsync("PinCodePopupPage");
        }
    }
}
