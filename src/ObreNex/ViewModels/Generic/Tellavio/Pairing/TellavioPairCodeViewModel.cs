/*
 * Pairs a device from a serial number and pairing code entered by hand. PairCmd runs PairDevice
 * under a loading indicator; it ignores empty input and calls the pairing service with the user's
 * uid. A new pairing and an already bonded device both go to ProtectYourDevicePage, with the
 * returned device id under "DeviceId", where a PIN is then set. Other results show a failure popup
 * whose text depends on the result type. A warning popup appears on arrival unless the parameters
 * carry an isCanceled key.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using ApplicationModels.Translation;
using ObreNex.Enums;
using ObreNex.Helpers;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationInterfaces.Brandings;

namespace ObreNex.ViewModels.Generic.Tellavio.Pairing
{
    public class TellavioPairCodeViewModel : BaseViewModel, INavigatedAware
    {
        private readonly IPairDeviceService _deviceService;
        private readonly IUserRepository _userRepository;
        public ImageSource Step2of3Image { get; }
        public ImageSource BottomMowerImage { get; }

        public DelegateCommand PairCmd { get; }
        public TellavioPairCodeViewModel(INavigationService navigationService, 
            IPairDeviceService deviceService, 
            IUserRepository userRepository,
            IBrandDesign branding) : base(navigationService)
        {
            PageTitle = AppLanguage.Tellavio;
            Step2of3Image = branding.PairingWizardStepTwoImageSource;
            BottomMowerImage = branding.PairingWizardBottomMowerImageSource;
            _navigationService = navigationService;
            _deviceService = deviceService;
            _userRepository = userRepository; 
            PairCmd = new DelegateCommand(PairDevice);
        }

        private string _pairingCode;

        public string PairingCode
        {
            get { return _pairingCode; }
            set { SetProperty(ref _pairingCode, value, nameof(PairingCode)); }
        }
        private string _serialNumber;

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { SetProperty(ref _serialNumber, value, nameof(SerialNumber)); }
        }
        
        public async void PairDevice()
        {
            using (UserDialogs.Instance.Loading())
            {
                // Empty input returns without any message, and the loading indicator closes as the
                // using block exits.
                if (string.IsNullOrEmpty(SerialNumber)) return;
                if (string.IsNullOrEmpty(PairingCode)) return;
                var res = await _deviceService.HandlePairingAsync(SerialNumber, PairingCode, _userRepository.Uid);

                // DeviceAlreadyBonded and Success take the same route, so an already bonded device
                // is still sent on to set a PIN.
                if (res.Result == PairResult.DeviceAlreadyBonded)
                {
                    NavigateAsync("ProtectYourDevicePage", CreateNavigationParameters(res.DeviceId));
                }
                else if (res.Result == PairResult.Success)
                {
                    NavigateAsync("ProtectYourDevicePage", CreateNavigationParameters(res.DeviceId));
                }
                else
                {
                    // DeviceAlreadySubscribed and ValidationFailed each get a fixed text. Any
                    // other result shows the service's ErrorMessage, passed through string.Join
                    // with ":".
                    if (res.Result == PairResult.DeviceAlreadySubscribed)
                    {
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.TellavioPairFailed, AppLanguage.TellavioPairAlreadySubscribed, DialogType.Error, "OK");
                    }
                    else
                        if (res.Result == PairResult.ValidationFailed)
                            await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.TellavioPairFailed, AppLanguage.TellavioPairValidationFailed, DialogType.Error, "OK");
                        else
                            await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.TellavioPairFailed, string.Join(":", res.ErrorMessage), DialogType.Error, "OK");
                }
            }
        }

        /// <summary>
        /// Uses the same warning text as the QR scan page.
        /// </summary>
        private async Task ShowWarning()
        {
            await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.TellavioChooseMethodWarning, AppLanguage.TellavioChooseMethodWarningDescr, DialogType.Warning, "OK");
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only the key's presence matters; a value of false still suppresses the warning.
            if (!parameters.ContainsKey("isCanceled")) await ShowWarning();
        }

        /// <summary>
        /// "DeviceId" is the key that ProtectYourDeviceViewModel.OnNavigatedTo reads, so both
        /// places must use the same spelling.
        /// </summary>
        private INavigationParameters CreateNavigationParameters(int deviceId)
        {
            var parameters = new NavigationParameters();
            parameters.Add("DeviceId", deviceId);
            return parameters;
        }
    }
}
