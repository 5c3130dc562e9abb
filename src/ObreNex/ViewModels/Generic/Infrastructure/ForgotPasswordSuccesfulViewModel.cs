/*
 * Shown after a successful forgot-password request, and its only action, GoLoginCommand, navigates
 * to LoginPage.
 */
#region Using Directives

using Prism.Commands;
using Prism.Navigation;

#endregion

namespace ObreNex.ViewModels.Generic.Infrastructure
{
    public class ForgotPasswordSuccesfulViewModel : BaseViewModel
    {
        public DelegateCommand GoLoginCommand { get; set; }
        public ForgotPasswordSuccesfulViewModel(INavigationService navigationService) : base(navigationService)
        {
            GoLoginCommand = new DelegateCommand(GoLogin);
        }

        private void GoLogin()
        {
            NavigateAsync("LoginPage");
        }
    }
}
