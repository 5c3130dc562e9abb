/*
 * Offers three ways to pair a device: typing a pairing code, scanning a QR code, or using a PIN.
 * Each command pushes its own page. On each arrival, unless the parameters carry an isCanceled
 * key, a warning popup about preparing the device is shown first.
 */
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;
using ApplicationInterfaces.Brandings;
using ObreNex.Helpers;
using ApplicationModels.Translation;
using ObreNex.Enums;

namespace ObreNex.ViewModels.Generic.Tellavio.Pairing
{
    public class TellavioChoosePairingMethodViewModel : BaseViewModel, INavigatedAware
    {
        public ImageSource Step1of3Image { get; }
        public ImageSource BottomMowerImage { get; }
        
        public DelegateCommand NavigateToPairingCode { get; }
        public DelegateCommand ScanQrCodeButton { get; }
        public DelegateCommand NavigateToPinCode { get; }

        public TellavioChoosePairingMethodViewModel(INavigationService navigationService, IBrandDesign branding) : base(navigationService)
        {
            _navigationService = navigationService;
            PageTitle = AppLanguage.Tellavio;
            Step1of3Image = branding.PairingWizardStepOneImageSource;
            BottomMowerImage = branding.PairingWizardBottomMowerImageSource;
            NavigateToPairingCode = new DelegateCommand(NavigateManual);
            ScanQrCodeButton = new DelegateCommand(NavigateQr);
            NavigateToPinCode = new DelegateCommand(NavigatePinCode);
            
        }
        private void NavigatePinCode()
        {
            NavigateAsync("TellavioPairByPinCodePage");
        }
        private void NavigateQr()
        {
            NavigateAsync("TellavioScanQrCode");
        }
        private void NavigateManual()
        {
            NavigateAsync("TellavioPairCodePage");
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only the key's presence is checked, not its value, so isCanceled=false also
            // suppresses the warning. Coming back from a canceled page therefore does not show the
            // warning again.
            if (!parameters.ContainsKey("isCanceled"))  await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.TellavioChooseMethodWarning, AppLanguage.PairingPrepareMowerProcedure, DialogType.Warning, "OK");
        }
    }
}
