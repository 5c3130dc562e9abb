/*
 * Backs the add-unit page: it exposes branded images for the mower and battery choices, keeps the
 * battery choice visible, and offers a command that navigates to the page name the view passes as
 * the command parameter.
 */
using ApplicationInterfaces.Brandings;
using ObreNex.Constants;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;
using ObreNex.ViewModels.Generic;
using ApplicationModels.Translation;

namespace ObreNex.ViewModels
{
    public class DeviceOptionViewModel : BaseViewModel
    {
        bool _batteryIsVisible;

        public ImageSource MowerImage { get; }
        public ImageSource BatteriesImage { get; }

        public bool BatteryIsVisible { get => _batteryIsVisible; set => SetProperty(ref _batteryIsVisible, value); }

        public DelegateCommand<string> SelectedDeviceCommand { get; set; }

        public DeviceOptionViewModel(INavigationService navigationService, IBrandDesign branding) : base(navigationService)
        {
            PageTitle = AppLanguage.ConnectedDevicesAddUnit;
            // The string command parameter is used directly as the navigation target.
            SelectedDeviceCommand = new DelegateCommand<string>(NavigateAsync);
            BatteriesImage = branding.DeviceBatteryImageSource;
            MowerImage = branding.DeviceRoboticMowerImageSource;
            BatteryIsVisible = true;
        }

    }

}
