/*
 * Holds the three consent checkboxes of registration. Next stores them in the registration
 * repository and opens the EULA page, but only once the agree-to-all box is ticked.
 */
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationModels.StorageDto;
using ApplicationModels.Translation;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.UserRegistration
{
    public class ConsentPageViewModel : BaseViewModel
    {
        private readonly IRegistrationRepository _registrationRepository;
        private bool _isAcceptedMarketingAndOffers;
        private bool _isAcceptedDeviceImprovements;
        private bool _isAcceptedAll;

        public ConsentPageViewModel(INavigationService navigationService, IRegistrationRepository registrationRepository, IBrandDesign branding) : base(navigationService)
        {
            _registrationRepository = registrationRepository;
            // HeaderColor is read once from the branding. It is a plain auto-property with no
            // change notification, so a later assignment would not reach a bound view.
            HeaderColor = branding.HeaderColor;
            PageTitle = AppLanguage.ConsentPageHeader;
            NextButtonCommand = new DelegateCommand(NextClick);
        }

        public Color HeaderColor { get; set; }
        public DelegateCommand NextButtonCommand { get; }
        public bool IsAcceptedMarketingAndOffers { get => _isAcceptedMarketingAndOffers; set => SetProperty(ref _isAcceptedMarketingAndOffers, value); }
        public bool IsAcceptedDeviceImprovements { get => _isAcceptedDeviceImprovements; set => SetProperty(ref _isAcceptedDeviceImprovements, value); }
        public bool IsAcceptedAll { get => _isAcceptedAll; set => SetProperty(ref _isAcceptedAll, value); }

        private void NextClick()
        {
            // Next does nothing until IsAcceptedAll is true, so the two optional boxes may stay
            // off and the stored ConsentAgreement is true whenever it is stored.
            if (!IsAcceptedAll) return;
            // Each accepted press builds a new ConsentDto, replacing any ConsentInfo stored by an
            // earlier press.
            _registrationRepository.ConsentInfo = new ConsentDto
            {
                MarketingAndOffers = IsAcceptedMarketingAndOffers,
                DeviceImprovement = IsAcceptedDeviceImprovements,
                ConsentAgreement = IsAcceptedAll
            };
            // The repository is filled before navigation starts, so the next page can read it.
            // NextClick returns without waiting for the page to open.
            NavigateAsync("EulaPage");
        }
    }
}
