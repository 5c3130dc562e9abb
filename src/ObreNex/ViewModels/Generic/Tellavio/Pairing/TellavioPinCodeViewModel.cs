/*
 * Collects a PIN for a paired device and sets it, opening PinCodePopupPage with repeatInput as
 * soon as the view model is created. When navigation returns with a "PinCode" parameter,
 * OnNavigatedTo stores it together with any "DeviceId", and SetPin sends both to the pairing
 * service. Success goes to TellavioPairSuccessPage. Failure shows an error and reopens the popup
 * so the user can try again. An isCanceled value of true goes back one page.
 */
using ApplicationInterfaces.Services;
using ApplicationModels.Translation;
using ObreNex.Enums;
using ObreNex.Helpers;
using Services.ModelValidator;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.Tellavio.Pairing
{
    public class TellavioPinCodeViewModel : BaseViewModel, INavigationAware
    {
        private readonly IPairDeviceService _deviceService;
        /// <summary>
        /// Expression-bodied, so every read of the property creates a new command instance.
        /// </summary>
        public DelegateCommand LaunchPopupCommand => new DelegateCommand(OnLaunchPopupCommandExecuted);
        /// <summary>
        /// Each run navigates to whatever path string the view passes as the command parameter.
        /// </summary>
        public DelegateCommand<string> NavigateCommand => new DelegateCommand<string>(path => _navigationService.NavigateAsync(path));
        public string Message { get; set; }
        private async void OnLaunchPopupCommandExecuted()
        {
            await _navigationService.NavigateAsync("PopupView");
        }

        private int _pinCode;
        private string _previousPinEntered;
        private string _pinCodeText;
        private int _deviceId;
        public string PinCodeText
        {
            get { return _pinCodeText; }
            set { SetProperty(ref _pinCodeText, value, nameof(PinCodeText)); }
        }
        public string PreviousPinEntered
        {
            get => _previousPinEntered;
            set => SetProperty(ref _previousPinEntered, value, nameof(PreviousPinEntered));
        }
        
        public bool IsFirstTry
        {
            get => _isFirstTry;
            set => SetProperty(ref _isFirstTry, value, nameof(IsFirstTry));
        }
        public DelegateCommand SendCommand { get; }
        private bool _isFirstTry = true;

        public TellavioPinCodeViewModel(INavigationService navigationService, IPairDeviceService deviceService) : base(navigationService)
        {
            _deviceService = deviceService;
            // Queued on the main thread, so the popup opens after the constructor has returned
            // rather than during it.
            Device.BeginInvokeOnMainThread(() => ShowPinPop());
        }

        private async void ShowPinPop()
        {
            await _navigationService.NavigateAsync("PinCodePopupPage", new NavigationParameters() { { "repeatInput",true } });
        }

        public async void SetPin()
        {
            // The PIN is sent as the int's decimal text, e.g. 42 becomes "42". _deviceId stays 0
            // if no "DeviceId" parameter has arrived.
            var res = await _deviceService.HandleSetPinCodeAsync(_deviceId, _pinCode.ToString());
            if (res)
            {
                _previousPinEntered = string.Empty;
                await _navigationService.NavigateAsync("TellavioPairSuccessPage");
            }
            else
            {
                await PopupDialogHelper.ShowModal(_navigationService,AppLanguage.Error, AppLanguage.SettingSetPincodeError, DialogType.Error, "OK");
                // Not awaited; it starts after the error dialog's await completes, so a rejected
                // PIN leads straight back to entering a new one.
                ShowPinPop();
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if(parameters.TryGetValue("DeviceId", out int deviceId)) _deviceId = deviceId;
            if (parameters.TryGetValue("PinCode", out int pin))
            {
                _pinCode = pin;
                SetPin();
            }
            if(parameters.TryGetValue("isCanceled", out bool isCanceled))
                if(isCanceled)   _navigationService.GoBackAsync();
        }
    }
}
