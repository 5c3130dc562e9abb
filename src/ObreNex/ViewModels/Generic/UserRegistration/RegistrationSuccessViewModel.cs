/*
 * Backs the registration success page: it exposes the brand background colour and a command that
 * returns to the login root through NavigateLoginRootAsync.
 */
using ApplicationInterfaces.Brandings;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.UserRegistration
{
    public class RegistrationSuccessViewModel : BaseViewModel
    {

        public Color BgColor { get; }
        public DelegateCommand NavigateBackToRoot { get; }

        public RegistrationSuccessViewModel(INavigationService navigationService, IBrandDesign branding) : base(navigationService)
        {
            BgColor = branding.BackgroundColor;
            NavigateBackToRoot = new DelegateCommand(() => NavigateLoginRootAsync());
        }
    }
} 
