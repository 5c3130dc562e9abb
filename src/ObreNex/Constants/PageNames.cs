/*
 * Holds string keys for the app's pages and popups, and every value equals its own field name.
 * Most values come from nameof on a page class, so the compiler checks that the class exists and a
 * class rename changes the key with it.
 */
namespace ObreNex.Constants
{
    public class PageNames
    {
        /// <summary>
        /// nameof yields the identifier text "NavigationPage" whatever symbol it resolves to here.
        /// </summary>
        public const string NavigationPage = nameof(NavigationPage);
        /// <summary>
        /// nameof returns only the last identifier, so the value is "MainMenu" with no namespace,
        /// and moving the page to another namespace leaves the key unchanged.
        /// </summary>
        public const string MainMenu = nameof(Views.Generic.Infrastructure.MainMenu);
        public const string LoginPage = nameof(Views.Generic.Infrastructure.LoginPage);
        public const string RegistrationPage = nameof(Views.Generic.UserRegistration.RegistrationPage);
        public const string EulaPage = nameof(Views.Generic.UserRegistration.EulaPage);
        public const string ConsentPage = nameof(Views.Generic.UserRegistration.ConsentPage);
        public const string UserRightsInformationPage = nameof(Views.Generic.UserRegistration.UserRightsInformationPage);
        public const string RegistrationSummaryPage = nameof(Views.RegistrationSummaryPage);
        public const string RegistrationSuccessPage = nameof(Views.Generic.UserRegistration.RegistrationSuccessPage);
        public const string ConnectedDevicesPage = nameof(Views.ConnectedDevicesPage);
        public const string DeviceOptionPage = nameof(Views.DeviceOptionPage);
        /// <summary>
        /// Plain literal, so the compiler does not check this key against any page type.
        /// </summary>
        public const string TellavioDevicePage = "TellavioDevicePage";
        public const string TellavioPairCodePage = nameof(Views.Generic.Tellavio.Pairing.TellavioPairCodePage);
        /// <summary>
        /// Also a literal, unchecked against any type, like TellavioDevicePage.
        /// </summary>
        public const string TellavioSerialNumberPage = "TellavioSerialNumberPage";
        public const string TellavioScanQrCode = nameof(Views.Generic.Tellavio.Pairing.TellavioScanQrCode);
        public const string TellavioPairSuccessPage = nameof(Views.Generic.Tellavio.Pairing.TellavioPairSuccessPage);
        public const string TellavioPinCodePage = nameof(Views.Generic.Tellavio.TellavioPinCodePage);
        public const string ProtectYourDevicePage = nameof(Views.Generic.Tellavio.Pairing.ProtectYourDevicePage);
        public const string GeofencingPage = nameof(Views.Generic.Tellavio.Settings.GeofencingPage);
        public const string ForgotPasswordPage = nameof(Views.Generic.Infrastructure.ForgotPasswordPage);
        public const string ForgotPasswordSuccessfulPage = nameof(Views.Generic.Infrastructure.ForgotPasswordSuccessfulPage);
        public const string CountryCodesPage = nameof(Views.Generic.UserRegistration.CountryCodesPage);
        public const string CommandPage = nameof(Views.Generic.Developer.CommandPage);
        public const string AccountPage = nameof(Views.AccountPage);
        public const string LogoutPage = nameof(Views.Generic.Infrastructure.LogoutPage);
        public const string TellavioSettingsPage = nameof(Views.Generic.Tellavio.Settings.TellavioSettingsPage);
        public const string TellavioEnterPinCodePage = nameof(Views.Generic.Tellavio.TellavioEnterPinCodePage);
        public const string TellavioInstallationWizardPage = nameof(Views.Generic.Tellavio.TellavioInstallationWizardPage);
        public const string TellavioPairByPinCodePage = nameof(Views.Generic.Tellavio.Pairing.TellavioPairByPinCodePage);
        public const string TellavioChoosePairingMethodPage = nameof(Views.Generic.Tellavio.Pairing.TellavioChoosePairingMethodPage);
        public const string TellavioSecuritySettingsPage = nameof(Views.Generic.Tellavio.Settings.TellavioSecuritySettingsPage);
        public const string AboutAppPage = nameof(Views.Generic.Infrastructure.AboutAppPage);
        public const string PinCodePopupPage = nameof(Views.Popup.PinCodePopupPage);
        /// <summary>
        /// Literal key with no type reference behind it.
        /// </summary>
        public const string PopUpDialogPage = "PopUpDialogPage";
        public const string ChangePasswordPage = nameof(Views.Generic.Infrastructure.ChangePasswordPage);
        public const string BleSettingsPage = nameof(Views.Generic.Ble.Settings.BleSettingsPage);
        public const string BleDFUStartPage = nameof(Views.Generic.Ble.Settings.BleDFUStartPage);
        /// <summary>
        /// These are static and not const, so they can be reassigned at run time and cannot appear
        /// where a constant expression is required, such as case labels or attribute arguments.
        /// </summary>
        public static string StartupPage = nameof(Views.Generic.Infrastructure.StartupPage);
        /// <summary>
        /// Like StartupPage, this is a writable static field holding "MustUpdateAppPage".
        /// </summary>
        public static string MustUpdateAppPage = nameof(Views.Generic.Infrastructure.MustUpdateAppPage);
    }
}
