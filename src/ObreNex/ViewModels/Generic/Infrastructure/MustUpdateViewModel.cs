/*
 * Shows an update-required message. After seven seconds it logs the user out and resets navigation
 * to the login root, and the timer callback returning false makes this a one-shot. The constructor
 * sets the unformatted MustUpdateApp text, and OnNavigatedTo replaces it with a formatted text
 * when a Version parameter is present.
 */
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationModels.Translation;
using Prism.Navigation;
using System;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.Infrastructure
{
    public class MustUpdateViewModel : BaseViewModel, INavigatedAware
    {
        private string _appUpdateText;
        public string AppUpdateText { get => _appUpdateText; set => SetProperty(ref _appUpdateText, value); }
        public MustUpdateViewModel(INavigationService navigationService,
            IUserRepository userRepository, IBrandDesign brandDesign) : base(navigationService)
        {
            BackgroundColor = brandDesign.BackgroundColor;
            AppUpdateText = AppLanguage.MustUpdateApp;
            Device.StartTimer(TimeSpan.FromSeconds(7), () =>
            {
                userRepository.Logout();
                NavigateLoginRootAsync();
                return false;
            }
            );
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
          
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("Version", out Version version)) AppUpdateText = string.Format(AppLanguage.MustUpdateApp, version);
        }
    }
}
