/*
 * Bootstraps the Prism-based Xamarin.Forms application. Platform code builds App with a Bluetooth
 * Low Energy adapter, which is kept in a static property so any code can read it. Prism fills the
 * dependency container in RegisterTypes with repositories, services and page/view-model pairs, and
 * then calls OnInitialized. OnInitialized loads the XAML, copies styles from the registered brand
 * design into the application resources, sets the UI culture on iOS and Android, and navigates to
 * the startup page. Any exception in that sequence replaces the main page with a scrollable page
 * showing the exception text.
 */
using Prism;
using Prism.Ioc;
using ObreNex.Views;
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using nexus.protocols.ble;
using ApplicationInterfaces.DependencyServices;
using ApplicationModels.Translation;
using ApplicationInterfaces.Brandings;
using System.Collections.Generic;
using Prism.Unity;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ObreNex.Repository;
using Services;
using Services.Mqtt;
using ObreNex.ViewModels.Generic.Infrastructure;
using ObreNex.Views.Generic.Infrastructure;
using ObreNex.ViewModels;
using ObreNex.ViewModels.Generic.UserRegistration;
using ObreNex.ViewModels.Generic.Tellavio;
using ObreNex.ViewModels.Popup;
using ObreNex.Views.Generic.UserRegistration;
using ObreNex.Views.Generic.Tellavio;
using ObreNex.Views.Popup;
using ObreNex.Views.Generic.Tellavio.Pairing;
using ObreNex.ViewModels.Generic.Tellavio.Pairing;
using ObreNex.Views.Generic.Tellavio.Settings;
using ObreNex.ViewModels.Generic.Tellavio.Settings;
using ObreNex.Views.Generic.Ble.Pairing;
using ObreNex.ViewModels.Generic.Ble.Pairing;
using ObreNex.Views.Generic.Ble.Settings;
using ObreNex.ViewModels.Generic.Ble.Settings;
using ObreNex.Views.Generic.Developer;
using ObreNex.ViewModels.Generic.Developer;

namespace ObreNex
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Static, so code can reach the adapter as App.Adapter without resolving it. Each
        /// constructor overwrites it, so the last App built wins. It is assigned only after the
        /// base constructor returns, so code run from inside Prism's base constructor cannot yet
        /// see it.
        /// </summary>
        public static IBluetoothLowEnergyAdapter Adapter { get; set; }

        /// <summary>
        /// Used when no IPlatformInitializer is supplied, so no platform-specific types are
        /// registered through one. It loads the XAML here as well as in OnInitialized.
        /// </summary>
        public App(IBluetoothLowEnergyAdapter iAdapter)
        {
            InitializeComponent();
            Adapter = iAdapter;
        }

        /// <summary>
        /// Passes the platform initializer to Prism so the platform project can add its own
        /// registrations. The XAML is loaded later, in OnInitialized.
        /// </summary>
        public App(IPlatformInitializer initializer, IBluetoothLowEnergyAdapter iAdapter) : base(initializer)
        {
            Adapter = iAdapter;
        }
        
        protected override async void OnInitialized()
        {
            // Loads the XAML-declared resources first, so the brand styles added next go into the
            // dictionary the XAML set up.
            InitializeComponent();

            // The whole body sits inside the try, including the awaited navigation. A failure at
            // any step ends on the error page instead of leaving the app without a main page.
            try
            {

                // Needs the container to be filled already, because the brand design is resolved
                // from it. Prism calls RegisterTypes before OnInitialized, which guarantees this.
                SetStylingResources();

                // Other platforms keep AppLanguage's existing culture. If no ILocalize
                // implementation is registered for a platform, DependencyService.Get returns null
                // and the call throws into the catch below.
                if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
                {
                    CultureInfo ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                    AppLanguage.Culture = ci;
                }

                // An absolute URI resets the navigation stack and sets a new main page:
                // StartupPage pushed inside a NavigationPage. Both names must be registered for
                // navigation in RegisterTypes.
                await NavigationService.NavigateAsync(new Uri("/NavigationPage/StartupPage", UriKind.Absolute));
            }
            catch (Exception ex)
            {
                // Uses the exception's full text, stack trace included, wrapped in a ScrollView so
                // a long trace can still be read.
                Label err = new Label { Text = $"Exception: {ex}" };
                var stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0, 10, 0, 10)
                };
                stack.Children.Add(err);
                ScrollView scroll = new ScrollView();
                scroll.Content = stack;
                MainPage = new ContentPage
                {
                    Content = scroll
                };
            }
        }

        /// <summary>
        /// Singletons share one instance for the app's lifetime, so the repositories and the device
        /// and data-point services hold state shared by every consumer. Types registered with
        /// Register give a new instance on each resolve.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IBrandDesign, Lanvovo.LanvovoClass>();
            containerRegistry.RegisterSingleton<IUserRepository, UserRepository>();
            containerRegistry.RegisterSingleton<IEnvironmentStorage, EnvironmentStorage>();
            containerRegistry.RegisterSingleton<IRegistrationRepository, RegistrationRepository>();
            containerRegistry.RegisterSingleton<IMowerStateRepository, MowerStateRepository>();
            containerRegistry.RegisterSingleton<ISettingsRepository, SettingsRepository>();
            containerRegistry.RegisterSingleton<IBleBatteryRepository, BleBatteryRepository>();

            containerRegistry.RegisterSingleton<IDeviceService, DeviceService>();
            containerRegistry.RegisterSingleton<ISubscribeDataPointService, SubscribeDataPointService>();
            containerRegistry.Register<IAccountService, AccountService>();
            containerRegistry.Register<IUserService, UserService>();
            containerRegistry.Register<IApplicationService, ApplicationService>();
            containerRegistry.Register<IConsentService, ConsentService>();
            containerRegistry.Register<IGeographyService, GeographyService>();
            containerRegistry.Register<IPairDeviceService, PairDeviceService>();
            containerRegistry.Register<IDeviceInformationService, DeviceInformationService>();
            containerRegistry.Register<IMowerFotaService, MowerFotaService>();
            containerRegistry.Register<IBleDeviceService, BleDeviceService>();
            containerRegistry.Register<IBleToolsService, BleToolsService>();
            containerRegistry.Register<IXlinkMqttClient, XlinkMqttClient>();

            // Each page is registered under its type name for URI navigation, and the view model
            // given with it is bound when the page is created. For example, navigating to
            // "RegistrationPage" creates UserRegistrationViewModel, even though the names differ.
            // NavigationPage and PopupView have no view model given here.
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<StartupPage, StartupViewModel>();
            containerRegistry.RegisterForNavigation<CommandPage, CommandViewModel>();
            containerRegistry.RegisterForNavigation<TellavioBatteryPage, TellavioBatteryViewModel>();
            containerRegistry.RegisterForNavigation<TellavioMowingCyclePage, TellavioMowingCycleViewModel>();
            containerRegistry.RegisterForNavigation<RegistrationSummaryPage, RegistrationSummaryViewModel>();
            containerRegistry.RegisterForNavigation<TellavioPinCodePage, TellavioPinCodeViewModel>();
            containerRegistry.RegisterForNavigation<TellavioEnterPinCodePage, TellavioEnterPinCodeViewModel>();
            containerRegistry.RegisterForNavigation<PopupView>();
            containerRegistry.RegisterForNavigation<MainMenu, MainMenuViewModel>();
            containerRegistry.RegisterForNavigation<PopUpDialogPage, PopUpDialogViewModel>();
            containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
            containerRegistry.RegisterForNavigation<RegistrationPage, UserRegistrationViewModel>();
            containerRegistry.RegisterForNavigation<CountryCodesPage, CountryCodesViewModel>();
            containerRegistry.RegisterForNavigation<UserRightsInformationPage, UserRightsInformationViewModel>();
            containerRegistry.RegisterForNavigation<ConsentPage, ConsentPageViewModel>();
            containerRegistry.RegisterForNavigation<EulaPage, EulaViewModel>();
            containerRegistry.RegisterForNavigation<RegistrationSuccessPage, RegistrationSuccessViewModel>();
            containerRegistry.RegisterForNavigation<ForgotPasswordPage, ForgotPasswordPageViewModel>();
            containerRegistry.RegisterForNavigation<ForgotPasswordSuccessfulPage, ForgotPasswordSuccesfulViewModel>();
            containerRegistry.RegisterForNavigation<ChangePasswordPage, ChangePasswordViewModel>();
            containerRegistry.RegisterForNavigation<AccountPage, AccountPageViewModel>();
            containerRegistry.RegisterForNavigation<AboutAppPage, AboutAppViewModel>();
            containerRegistry.RegisterForNavigation<LogoutPage, LogoutPageViewModel>();
            containerRegistry.RegisterForNavigation<MustUpdateAppPage, MustUpdateViewModel>();
            containerRegistry.RegisterForNavigation<ConnectedDevicesPage, ConnectedDevicesViewModel>();
            containerRegistry.RegisterForNavigation<BatteryPairingPage, BatteryPairingPageViewModel>();
            containerRegistry.RegisterForNavigation<BleSettingsPage, BleSettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<BleDFUStartPage, BleDFUStartPageViewModel>();
            containerRegistry.RegisterForNavigation<TellavioInstallationWizardPage, TellavioInstallationGuideViewModel>();
            containerRegistry.RegisterForNavigation<DeviceOptionPage, DeviceOptionViewModel>();
            containerRegistry.RegisterForNavigation<TellavioPairingInformationPage, TellavioPairingInformationViewModel>();
            containerRegistry.RegisterForNavigation<TellavioChoosePairingMethodPage, TellavioChoosePairingMethodViewModel>();
            containerRegistry.RegisterForNavigation<TellavioPairCodePage, TellavioPairCodeViewModel>();
            containerRegistry.RegisterForNavigation<TellavioScanQrCode, TellavioScanQrCodeViewModel>();
            containerRegistry.RegisterForNavigation<TellavioPairByPinCodePage, TellavioPairByPinCodeViewModel>();
            containerRegistry.RegisterForNavigation<ProtectYourDevicePage, ProtectYourDeviceViewModel>();
            containerRegistry.RegisterForNavigation<TellavioPairSuccessPage, TellavioPairSuccessViewModel>();
            containerRegistry.RegisterForNavigation<PinCodePopupPage, PinCodePopupViewModel>();
            containerRegistry.RegisterForNavigation<TellavioSettingsPage, TellavioSettingsViewModel>();
            containerRegistry.RegisterForNavigation<TellavioScheduleSettingsPage, TellavioScheduleSettingsViewModel>();
            containerRegistry.RegisterForNavigation<TellavioGpsSettingsPage, TellavioGpsSettingsViewModel>();
            containerRegistry.RegisterForNavigation<TellavioSettingsTabPage, TellavioSettingsTabViewModel>();
            containerRegistry.RegisterForNavigation<TellavioInformationSettingsPage, TellavioInformationSettingsViewModel>();
            containerRegistry.RegisterForNavigation<TellavioSecuritySettingsPage, TellavioSecuritySettingsViewModel>();
            containerRegistry.RegisterForNavigation<GeofencingPage, GeofencingViewModel>();
        }

        private void SetStylingResources()
        {
            // With Resources.Add(Style), a style without a class becomes an implicit style keyed
            // by its target type. Two such styles for the same type make Add throw, which lands in
            // OnInitialized's catch.
            List<Style> styles = GetStyles();
            foreach (var style in styles)
            {
                Resources.Add(style);
            }
        }

        private List<Style> GetStyles()
        {
            // Resolves the singleton registered in RegisterTypes, so every call gets the same
            // brand design instance.
            IBrandDesign brand = Container.Resolve<IBrandDesign>();
            return brand.GetStyles();
        }

        /// <summary>
        /// Lifecycle callbacks for start, sleep and resume. None of them does any work.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
