/*
 * Sets a PIN on a newly paired device, as the last pairing step. The command opens
 * PinCodePopupPage with repeatInput set. When navigation returns here, OnNavigatedTo reads the
 * device id and the entered PIN from the parameters, and SetPin sends them to the pairing service.
 * Success moves on to TellavioPairSuccessPage; failure shows an error popup and stays on this
 * page. An isCanceled value of true goes back one page instead.
 */
using System;
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Services;
using ApplicationModels.Translation;
using ObreNex.Enums;
using ObreNex.Helpers;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.Tellavio.Pairing
{
    public class ProtectYourDeviceViewModel : BaseViewModel, INavigatedAware
    {
        private readonly IPairDeviceService _pairDeviceService;
        /// <summary>
        /// Kept between navigations, so the id set when this page first opens is still here when a
        /// later navigation brings the PIN.
        /// </summary>
        private int _deviceId;
        private int _pinCode;
        public DelegateCommand NavigateNext { get; }
        public ImageSource BottomMowerImage { get; set; }
        public ImageSource Step3of3Image { get; set; }
        private string _previousPinEntered;
        public string PreviousPinEntered
        {
            get => _previousPinEntered;
            set => SetProperty(ref _previousPinEntered, value, nameof(PreviousPinEntered));
        }

        public ProtectYourDeviceViewModel(INavigationService navigationService, 
            IPairDeviceService pairDeviceService,
            IBrandDesign branding
            ) : base(navigationService)
        {
            BottomMowerImage = branding.PairingWizardBottomMowerImageSource;
            Step3of3Image = branding.PairingWizardStepThreeImageSource;
            _pairDeviceService = pairDeviceService;
            NavigateNext = new DelegateCommand(NavigateToPinCodePage);
        }

        private async void NavigateToPinCodePage()
        {
            await _navigationService.NavigateAsync("PinCodePopupPage", new NavigationParameters() { { "repeatInput", true } });
        }
        
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Each key is checked on its own, so a single parameter set can update the id, send a
            // PIN and go back in one call.
            if (parameters.TryGetValue("DeviceId", out int deviceId)) _deviceId = deviceId;
            if (parameters.TryGetValue("PinCode", out int pin))
            {
                _pinCode = pin;
                SetPin();
            }
            if(parameters.TryGetValue("isCanceled", out bool isCanceled))
                if(isCanceled)   _navigationService.GoBackAsync();
        }
        
        public async void SetPin()
        {
            // The PIN is sent as the integer's decimal text, so leading zeros are lost: an int of
            // 123 from a PIN typed as 0123 is sent as "123".
            var res = await _pairDeviceService.HandleSetPinCodeAsync(_deviceId, _pinCode.ToString());
            if (res)
            {
                // Writes the backing field directly, so no change notification is raised for
                // PreviousPinEntered.
                _previousPinEntered = string.Empty;
                await _navigationService.NavigateAsync("TellavioPairSuccessPage");
            }
            else
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, AppLanguage.SettingSetPincodeError, DialogType.Error, "OK");
            }
        }
    }
}
