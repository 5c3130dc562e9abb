/*
 * Backs a BLE settings page that only shows a device name. OnNavigatingTo reads the
 * "bleDeviceItem" parameter, when present, and copies its Name while a loading indicator is open.
 */
using ApplicationModels.Translation;
using Acr.UserDialogs;
using ObreNex.ViewDTO.BleDeviceItem;
using Prism.Commands;
using Prism.Navigation;

namespace ObreNex.ViewModels.Generic.Ble.Settings
{
    public class BleSettingsPageViewModel : BaseViewModel, INavigationAware
    {
        #region -- Bindable properties --

        /// <summary>
        /// Plain auto-property without SetProperty, so later changes raise no binding update. It is
        /// filled before the page appears.
        /// </summary>
        public string Name { get; set; }

        #endregion

        public BleSettingsPageViewModel(INavigationService navigationService) : base(navigationService)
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
                if (parameters.ContainsKey("bleDeviceItem"))
                {
                    var item = (BleDeviceItem)parameters["bleDeviceItem"];
                    Name = item.Name;
                }
            }
        }
    }
}
