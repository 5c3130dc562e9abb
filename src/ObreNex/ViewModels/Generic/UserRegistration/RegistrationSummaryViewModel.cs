/*
 * Reads the registration repository once, at construction, into three read-only flags. Everything
 * else, including the command bound to Create account, comes from EulaViewModel.
 */
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using Prism.Commands;
using Prism.Navigation;

namespace ObreNex.ViewModels.Generic.UserRegistration
{
    /// <summary>Ticks what the user accepted while registering; Create account registers as the EULA page's Next does.</summary>
    public class RegistrationSummaryViewModel : EulaViewModel
    {
        public RegistrationSummaryViewModel(INavigationService navigationService, IAccountService accountService, IRegistrationRepository registrationRepository, IUserRepository userRepository, IUserService userService, IBrandDesign branding, IEnvironmentStorage envStorage)
            : base(navigationService, accountService, registrationRepository, userRepository, userService, branding, envStorage)
        {
            IsAcceptedUserRights = registrationRepository.AcceptUserInformation;
            // ConsentInfo stays null until the consent page's Next has run. The ?. together with
            // == true turns that null into false instead of a nullable bool.
            IsAcceptedConsent = registrationRepository.ConsentInfo?.ConsentAgreement == true;
            // This runs after the base constructor, so the stored AcceptEula answer replaces
            // whatever IsAccepted held before.
            IsAccepted = registrationRepository.AcceptEula;
        }

        /// <summary>
        /// These are getter-only and raise no change notification, so they show the repository as
        /// it stood when the view model was built.
        /// </summary>
        public bool IsAcceptedUserRights { get; }
        public bool IsAcceptedConsent { get; }
        public DelegateCommand CreateAccountCommand => NextButtonCommand;
    }
}
