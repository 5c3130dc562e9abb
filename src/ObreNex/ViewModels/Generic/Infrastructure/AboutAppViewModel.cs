/*
 * Builds a version label once, at construction. The label is the localized "Version" text followed
 * by the four-part version of the assembly that contains ConnectedDevicesViewModel.
 */
using System.Reflection;
using ApplicationModels.Translation;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.Infrastructure
{
    class AboutAppViewModel : BaseViewModel
    {
        private string _versionInfo;

        public AboutAppViewModel(INavigationService navigationService) : base(navigationService)
        {
           var version = Assembly.GetAssembly(typeof(ConnectedDevicesViewModel)).GetName().Version.ToString(4);
            VersionInfo = AppLanguage.Version + ": " + version;
        }
        
        public string VersionInfo
        {
            get => _versionInfo;
            set => SetProperty(ref _versionInfo, value, nameof(VersionInfo));
        }
    }
}
