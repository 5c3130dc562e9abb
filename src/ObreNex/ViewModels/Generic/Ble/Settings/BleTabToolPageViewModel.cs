/*
 * Builds the URL for a web view that lists tools for the current battery model. The base address
 * comes from environment storage for the current environment. The URL is built once on entry with
 * no tool model number, and again each time a MESSAGE_GOTO_TOOLSPAGE message arrives carrying a
 * tool model number.
 */
using System;
using ApplicationInterfaces.Repositories;
using ApplicationModels.Translation;
using BleAgent;
using BleAgent.Models;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.Ble.Settings
{
    public class BleTabToolPageViewModel : BaseViewModel, INavigationAware
    {
        private BleAgent.Models.MyBatteryDevice device;
        //=======================공구 추가부분=============
        private string _toolsUrl;
        public string ToolsUrl
        {
            get => _toolsUrl;
            set => SetProperty(ref _toolsUrl, value);
        }
        private string _baseBatteryToolsAddress;
        public string BaseBatteryToolsAddress
        {
            get => _baseBatteryToolsAddress;
            set => SetProperty(ref _baseBatteryToolsAddress, value);
        }
        
        //=======================공구 추가부분=============
        public BleTabToolPageViewModel(INavigationService navigationService,
            IUserRepository userRepository, IEnvironmentStorage environmentStorage)
             : base(navigationService)
        {
            // Null when environment storage returns no entry for the current environment.
            BaseBatteryToolsAddress = environmentStorage.Get(userRepository.CurrentEnvironment)?.BaseBatteryToolsAddressApiServer;

            // The message payload is the tool model number; the subscription is keyed to this
            // instance.
            MessagingCenter.Subscribe<object, string>(this, ObreNex.Constants.MessageCenterMessageNames.MESSAGE_GOTO_TOOLSPAGE, (obj, toolsModelNumber) => {               
                InitWebVeiw(BaseBatteryToolsAddress, toolsModelNumber);
            });
        }

        /// <summary>
        /// Fills the placeholders in the path template and, when the internet is reachable, returns
        /// the base address plus the path plus a trailing timestamp in the form yyyyMMddHHmmss
        /// after an ampersand; without internet it returns an empty string.
        /// </summary>
        private async void InitWebVeiw(string baseBatteryToolsAddress, string toolsModelNumber = "")
        {
            var toolboxurl = await System.Threading.Tasks.Task.Run(() => {
                var brand = "Lanvovo";
                var language = AppLanguage.Culture.Name;
                var url = "/v1/Home/ShowToolsList?modelNumber={modelNumber}&toolsModelNumber={toolsModelNumber}&brand={brand}&language={language}";
                url = url.Replace("{modelNumber}", device?.ModelNumber);
                url = url.Replace("{toolsModelNumber}", toolsModelNumber);
                url = url.Replace("{brand}", brand);
                url = url.Replace("{language}", language);
                NetworkAccess internetStatus = Connectivity.NetworkAccess;
                if (internetStatus == NetworkAccess.Internet)
                    return baseBatteryToolsAddress + url + "&" + DateTime.Now.ToString("yyyyMMddHHmmss");
                else
                    return "";
            });
            // Setting ToolsUrl notifies the bound web view of the new address.
            ToolsUrl = toolboxurl;
        }

       public void OnNavigatedFrom(INavigationParameters parameters)
       {
        }


        public void OnNavigatedTo(INavigationParameters parameters)
       {
       }

        /// <summary>
        /// Loads the device first so that InitWebVeiw can read its model number, then builds the
        /// URL with an empty tool model number.
        /// </summary>
        public void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("macAddress"))
            {
                var macAddress = (string)parameters["macAddress"];
                 device = DeviceManager.GetInstance().GetDevice(macAddress);
                InitWebVeiw(BaseBatteryToolsAddress, "");
            }
            
        }     
    }
}
