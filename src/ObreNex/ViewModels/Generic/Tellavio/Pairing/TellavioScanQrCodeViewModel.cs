/*
 * Pairs a device from a scanned QR code. OnScanned expects Result to hold the latest scan when
 * OnScanningResult runs. It pauses scanning and splits the text on '|' into a serial number and a
 * pairing code. It then enables the pair button and restarts scanning three seconds later. PairCmd
 * passes the two values to PairDevice, which calls the pairing service with the user's uid under a
 * loading indicator. A new pairing or an already bonded device moves on to ProtectYourDevicePage;
 * other results show a failure popup. A warning appears on arrival unless the parameters carry an
 * isCanceled key.
 */
using System.Threading.Tasks;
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
    public class TellavioScanQrCodeViewModel : BaseViewModel, INavigatedAware
    {
        /// <summary>
        /// Holds the last decoded barcode. OnScanned reads its Text, so it must be set before
        /// OnScanningResult runs.
        /// </summary>
        private ZXing.Result _result;
        private readonly IPairDeviceService _deviceService;
        private readonly IUserRepository _userRepository;
        private bool _isScanning;
        /// <summary>
        /// Starts false and becomes true only after a scan splits into exactly two parts; nothing
        /// shown sets it back to false.
        /// </summary>
        private bool _isPairCommandEnabled;
        
        public DelegateCommand OnScanningResult { get; set; }
        public DelegateCommand PairCmd { get; }

        public bool IsPairCommandEnabled
        {
            get { return _isPairCommandEnabled; }
            set { SetProperty(ref _isPairCommandEnabled, value, nameof(IsPairCommandEnabled)); }
        }
        public ImageSource Step2of3Image { get;  }
        public ImageSource BottomMowerImage { get; }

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
        public ZXing.Result Result
        {
            get { return _result; }
            set { SetProperty(ref _result, value, nameof(Result)); }
        }
        
        public bool IsScanning
        {
            get { return _isScanning; }
            set { SetProperty(ref _isScanning, value, nameof(IsScanning)); }
        }
        
        public TellavioScanQrCodeViewModel(INavigationService navigationService, 
            IPairDeviceService deviceService, 
            IUserRepository userRepository,
            IBrandDesign branding) : base(navigationService)
        {
            PageTitle = AppLanguage.Tellavio;
            Step2of3Image = branding.PairingWizardStepTwoImageSource;
            BottomMowerImage = branding.PairingWizardBottomMowerImageSource;
            IsScanning = true;
            _navigationService = navigationService;
            _deviceService = deviceService;
            _userRepository = userRepository;
            OnScanningResult = new DelegateCommand(OnScanned);
            IsPairCommandEnabled = false;
            PairCmd = new DelegateCommand(StartPairing);
            
            

        }
        private bool CanStartPairing()
        {
            return IsPairCommandEnabled;
        }
        private void OnScanned()
        {
            IsScanning = false;
            var barcodeString = Result.Text;
            // Example: "SN123 | AB45CD" splits into two parts, giving SerialNumber "SN123" and
            // PairingCode "AB45CD" after trimming. Text with no '|', or with more than one, gives
            // a length other than 2 and leaves the earlier values unchanged.
            var data = barcodeString.Split('|');
            if (data.Length == 2)
            {
                SerialNumber = data[0].Trim();
                PairingCode = data[1].Trim();
                IsPairCommandEnabled = true;
                PairCmd.CanExecute();
            }
            // Scanning resumes after three seconds whether or not the text was usable. Returning
            // false stops the timer after this single run.
            Device.StartTimer(System.TimeSpan.FromSeconds(3), () =>
            {
                IsScanning = true;
                return false;
            });
        }
        
        /// <summary>
        /// Uses whatever SerialNumber and PairingCode hold at that moment, which may be values from
        /// an earlier scan.
        /// </summary>
        public void StartPairing()
        {
            PairDevice(SerialNumber, PairingCode);
        }

        public async void PairDevice(string serialNumber, string pairingCode)
        {
            // Empty values return before the loading indicator appears, so nothing visible
            // happens.
            if (string.IsNullOrEmpty(serialNumber)) return;
            if (string.IsNullOrEmpty(pairingCode)) return;
            using (UserDialogs.Instance.Loading())
            {
                var res = await _deviceService.HandlePairingAsync(serialNumber, pairingCode, _userRepository.Uid);
                // Unlike the manual code page, ValidationFailed has no text of its own here and
                // falls through to the service's ErrorMessage.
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
                    if (res.Result == PairResult.DeviceAlreadySubscribed)
                    {
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.TellavioPairFailed, AppLanguage.TellavioPairAlreadySubscribed, DialogType.Error, "OK");
                    }
                    else
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.TellavioPairFailed, string.Join(":", res.ErrorMessage), DialogType.Error, "OK");
                }
            }
        }
        /// <summary>
        /// "DeviceId" is the key that ProtectYourDeviceViewModel reads on arrival.
        /// </summary>
        private INavigationParameters CreateNavigationParameters(int deviceId)
        {
            var parameters = new NavigationParameters();
            parameters.Add("DeviceId", deviceId);
            return parameters;
        }
        private async Task ShowWarning()
        {
            await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.TellavioChooseMethodWarning, AppLanguage.TellavioChooseMethodWarningDescr, DialogType.Warning, "OK");
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (!parameters.ContainsKey("isCanceled")) await ShowWarning();
        }
    }
}
