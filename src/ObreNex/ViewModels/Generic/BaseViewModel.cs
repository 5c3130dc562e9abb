#region Using Directives

using ObreNex.Constants;
using ObreNex.ViewModels.ViewDTO;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

#endregion

namespace ObreNex.ViewModels.Generic
{
    /// <summary>
    /// The base of the app's view models: the page's navigation service, the page title and background, and the
    /// fire-and-forget navigation the commands use.
    /// </summary>
    public abstract class BaseViewModel : BindableBase
    {
        protected INavigationService _navigationService;

        private string _pageTitle;
        private Color _backgroundColor;

        protected BaseViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        protected INavigationService NavigationService => _navigationService;

        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }

        public Color BackgroundColor
        {
            get => _backgroundColor;
            set => SetProperty(ref _backgroundColor, value);
        }

        /// <summary>
        /// Fire-and-forget: async void, so callers cannot await the navigation or catch its
        /// failures, and the command returns at once.
        /// </summary>
        protected async void NavigateAsync(string page)
        {
            await _navigationService.NavigateAsync(page);
        }

        protected async void NavigateAsync(string page, INavigationParameters parameters)
        {
            await _navigationService.NavigateAsync(page, parameters);
        }

        /// <summary>Makes the page the new root: the detail of the main menu.</summary>
        protected async void NavigateNewRootAsync(string page)
        {
            // The leading slash makes the URI absolute, so the stack is replaced by MainMenu, a
            // NavigationPage and the page; "AccountPage" becomes
            // "/MainMenu/NavigationPage/AccountPage".
            await _navigationService.NavigateAsync($"/MainMenu/NavigationPage/{page}");
        }

        /// <summary>Opens the page of a main menu item as the new root.</summary>
        protected void NavigateNewRootAsync(ViewDTO.MenuItem item)
        {
            // Matching is by menu title; a title none of these match navigates nowhere.
            if (item.MenuTitle == MenuItemConstants.HomeTitle) NavigateNewRootAsync(PageNames.ConnectedDevicesPage);
            else if (item.MenuTitle == MenuItemConstants.AccountTitle) NavigateNewRootAsync(PageNames.AccountPage);
            else if (item.MenuTitle == MenuItemConstants.WizardTitle) NavigateNewRootAsync(PageNames.TellavioInstallationWizardPage);
            else if (item.MenuTitle == MenuItemConstants.AboutTitle) NavigateNewRootAsync(PageNames.AboutAppPage);
            else if (item.MenuTitle == MenuItemConstants.DeveloperTitle) NavigateNewRootAsync(PageNames.CommandPage);
            else if (item.MenuTitle == MenuItemConstants.LogoutTitle) NavigateNewRootAsync(PageNames.LogoutPage);
        }

        /// <summary>Back to the start page, where the user signs in.</summary>
        protected async void NavigateLoginRootAsync()
        {
            // Absolute as well: the menu and its stack are dropped and the start page becomes the
            // only root.
            await _navigationService.NavigateAsync("/NavigationPage/StartupPage");
        }
    }
}
