/*
 * Ends the pairing wizard with two exits, the installation wizard or the connected devices list.
 * Both exits use NavigateNewRootAsync rather than a plain push. The navigation callbacks have
 * empty bodies.
 */
using ApplicationInterfaces.Brandings;
using ApplicationModels.Models.Device;
using ApplicationModels.Translation;
using ObreNex.Enums;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.Tellavio.Pairing
{
    public class TellavioPairSuccessViewModel : BaseViewModel, INavigatedAware
    {
        public ImageSource BackgroundMowerImage { get; }
        public DelegateCommand NavigateToInstallWiz { get; }
        public DelegateCommand NavigateToGardenShed { get; }
        public TellavioPairSuccessViewModel(INavigationService navigationService,  
            IBrandDesign branding) : base(navigationService)
        {
            PageTitle = AppLanguage.Tellavio;
            // Only a background image is taken from the branding here; there is no step indicator
            // as on the earlier pairing pages.
            BackgroundMowerImage = branding.PairingSuccessBackgroundImageSource;
            NavigateToInstallWiz = new DelegateCommand(DoNavigateToInstallWiz);
            NavigateToGardenShed = new DelegateCommand(DoNavigateToGardenShed);
        }

        private void DoNavigateToInstallWiz()
        {
            NavigateNewRootAsync("TellavioInstallationWizardPage");
        }

        private void DoNavigateToGardenShed()
        {
            NavigateNewRootAsync("ConnectedDevicesPage");
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }
        /// <summary>
        /// Uses the lower-case key "deviceId", unlike the "DeviceId" that the pairing pages read.
        /// </summary>
        private INavigationParameters CreateNavigationParameters(int deviceId)
        {
            var parameters = new NavigationParameters();
            parameters.Add("deviceId", deviceId);
            return parameters;
        }
    }
}
