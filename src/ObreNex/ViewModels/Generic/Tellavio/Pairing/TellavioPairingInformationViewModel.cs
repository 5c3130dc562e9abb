/*
 * Starts the device pairing flow, pushing either the pairing method chooser or the installation
 * wizard. The images and header color come from the branding once, at construction.
 */
using ApplicationInterfaces.Brandings;
using ApplicationModels.Translation;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.Tellavio.Pairing
{
    public class TellavioPairingInformationViewModel : BaseViewModel
    {

        public ImageSource Step1of3Image { get; }
        public ImageSource BottomMowerImage { get; }
        /// <summary>
        /// Set only at construction; it has no setter and raises no change notification.
        /// </summary>
        public Color HeaderColor { get; }
        public DelegateCommand NavigateToPairing { get; }
        public DelegateCommand NavigateToWizard { get; }
        public TellavioPairingInformationViewModel(INavigationService navigationService, IBrandDesign branding) : base(navigationService)
        {
            PageTitle = AppLanguage.Tellavio;
            Step1of3Image = branding.PairingWizardStepOneImageSource;
            BottomMowerImage = branding.PairingWizardBottomMowerImageSource;
            HeaderColor = branding.HeaderColor;
            NavigateToPairing = new DelegateCommand(NavPair);
            NavigateToWizard = new DelegateCommand(NavWiz);
            
        }

        /// <summary>
        /// Pushes the wizard with NavigateAsync, whereas the success page opens the same wizard
        /// with NavigateNewRootAsync.
        /// </summary>
        private void NavWiz()
        {
            NavigateAsync("TellavioInstallationWizardPage");
        }
        
        private void NavPair()
        {
            NavigateAsync("TellavioChoosePairingMethodPage");
        }
    }
}
