/*
 * Shows a device's name on its settings page. The name comes from a DeviceItem passed under
 * "deviceItem" in OnNavigatingTo, before navigation completes.
 */
using Acr.UserDialogs;
using Prism.Navigation;
using ObreNex.ViewDTO;

namespace ObreNex.ViewModels.Generic.Tellavio.Settings
{
    public class TellavioSettingsViewModel : BaseViewModel, INavigationAware
    {
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, nameof(Name));
        }
        private string _name;

        public TellavioSettingsViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            using (UserDialogs.Instance.Loading())
            {
                if (parameters.ContainsKey("deviceItem"))
                {
                    // A direct cast, so a value under this key that is not a DeviceItem throws
                    // InvalidCastException. Without the key, Name keeps its earlier value, which
                    // is null on a new instance.
                    var device = (DeviceItem)parameters["deviceItem"];
                    Name = device.Name;
                }
            }
        }
    }
}
