/*
 * Shown during logout. After three seconds it stops BLE scanning, disconnects every device, sends
 * a StopScan message, clears the session through the repository's Logout and resets navigation to
 * the login root. The timer callback returns false, so it runs only once per instance.
 */
#region Using Directives

using System;
using BleAgent;
using ObreNex.ViewModels.ViewDTO;
using Prism.Navigation;
using Services;
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using Xamarin.Forms;

#endregion

namespace ObreNex.ViewModels.Generic.Infrastructure
{
    internal class LogoutPageViewModel : BaseViewModel
    {
        public static readonly string STOP_SCAN = "StopScan";
        public Color Background { get; set; }
        public LogoutPageViewModel(INavigationService navigationService,
            IUserRepository userRepository,
            IBrandDesign branding)
            : base(navigationService)
        {
            Background = branding.BackgroundColor;
            Device.StartTimer(TimeSpan.FromSeconds(3), () =>
            {
                DisconnectAllBattery();
                userRepository.Logout();
                NavigateLoginRootAsync();
                return false;
            });
        }

        private void DisconnectAllBattery()
        {
            BLEWrapper.GetInstance().StopScan();
            BLEWrapper.GetInstance().DisconnectAllDevice(false);
            MessagingCenter.Send(this, STOP_SCAN);
        }
    }
}
