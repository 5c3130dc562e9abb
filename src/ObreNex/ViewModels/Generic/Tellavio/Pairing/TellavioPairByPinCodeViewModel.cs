/*
 * Pairs a device using a serial number and a PIN typed into the bound properties. PairCmd shows a
 * loading indicator for the whole attempt. It returns silently if either field is empty, and
 * rejects a PIN whose length is not four with a format error. Otherwise it asks the pairing
 * service to connect, using the current user's uid. Success navigates to TellavioPairSuccessPage;
 * any other result shows the generic PIN failure popup.
 */
using System;
using Acr.UserDialogs;
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.Translation;
using ObreNex.Enums;
using ObreNex.Helpers;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.Tellavio.Pairing
{
    public class TellavioPairByPinCodeViewModel : BaseViewModel
    {
        private readonly IPairDeviceService _pairDeviceService;
        private readonly IUserRepository _userRepository;
        private string _pinCode;
        private string _serialNumber;

        public string SerialNumber
        {
            get => _serialNumber;
            set => SetProperty(ref _serialNumber, value, nameof(SerialNumber));
        }

        public string PinCode
        {
            get => _pinCode;
            set => SetProperty(ref _pinCode, value, nameof(PinCode));
        }
        public ImageSource Step2of3Image { get; set; }
        public ImageSource BottomMowerImage { get; set; }
        public DelegateCommand PairCmd { get; }
        
        public TellavioPairByPinCodeViewModel(INavigationService navigationService, IBrandDesign branding, IPairDeviceService pairDeviceService, IUserRepository userRepository) : base(navigationService)
        {
            _pairDeviceService = pairDeviceService;
            _userRepository = userRepository;
            Step2of3Image = branding.PairingWizardStepTwoImageSource;
            BottomMowerImage = branding.PairingWizardBottomMowerImageSource;
            PairCmd = new DelegateCommand(PairByPinCode);
            PageTitle = AppLanguage.Tellavio;
        }

        private async void PairByPinCode()
        {
            // The indicator is disposed when the using block exits, including on the early
            // returns. It stays visible while an error popup is being awaited.
            using (UserDialogs.Instance.Loading())
            {
                if (string.IsNullOrEmpty(PinCode)) return;
                if (string.IsNullOrEmpty(SerialNumber)) return;
                // Only the length is checked, not whether the characters are digits: "12ab"
                // passes, while "123" and "12345" fail.
                if (!(PinCode.Length == 4))
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.TellavioPairPinFailHeader, AppLanguage.TellavioPairPinFailWrongFormat, DialogType.Error, "OK");
                    return;
                }

                var res = await _pairDeviceService.HandleConnectByPinCodeAsync(SerialNumber, PinCode, _userRepository.Uid);
                // Every result other than Success gets the same failure description.
                if (res.Result == PairResult.Success)
                    NavigateAsync("TellavioPairSuccessPage");
                else
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.TellavioPairPinFailHeader, AppLanguage.TellavioPairPinFailDesc, DialogType.Error, "OK");
                }
            }
        }
    }
}
