/*
 * Collects a PIN typed by the user and hands it back to the previous page. SetPinCommand runs
 * SetPin, which goes back with the current PinCodeText under the "pinCode" key. The navigation
 * callbacks are empty.
 */
using ApplicationInterfaces.PairingDevice;
using ApplicationInterfaces.Repositories;
using ObreNex.Enums;
using ObreNex.Helpers;
using Prism.Commands;
using Prism.Navigation;

namespace ObreNex.ViewModels.Generic.Tellavio
{
    public class TellavioEnterPinCodeViewModel : BaseViewModel, INavigationAware, INavigatedAware, INavigatingAware
    {

        private string _pinCodeText;

        public string PinCodeText
        {
            get { return _pinCodeText; }
            set { SetProperty(ref _pinCodeText, value); }
        }

        public DelegateCommand SetPinCommand { get; set; }

        public TellavioEnterPinCodeViewModel(INavigationService navigationService) : base(navigationService)
        {
            SetPinCommand = new DelegateCommand(SetPin);
        }

        /// <summary>
        /// The text is passed on as it is, so an empty or null PinCodeText reaches the previous
        /// page unchanged. The GoBackAsync task is not awaited.
        /// </summary>
        private void SetPin()
        {
            NavigationParameters parameters = new NavigationParameters {{"pinCode", PinCodeText}};
            _navigationService.GoBackAsync(parameters);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }
    }
}
