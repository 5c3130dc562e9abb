namespace ObreNex.Constants
{
    public class PageNames
    {
        public const string NavigationPage = nameof(NavigationPage);
        public const string MainMenu = nameof(Views.MainMenu);
        public const string LoginPage = nameof(Views.LoginPage);
        public const string RegistrationPage = nameof(Views.RegistrationPage);
        public const string EulaPage = nameof(Views.EulaPage);
        public const string ConsentPage = nameof(Views.ConsentPage);
        public const string UserRightsInformationPage = nameof(Views.UserRightsInformationPage);
        public const string RegistrationSummaryPage = nameof(Views.RegistrationSummaryPage);
        public const string RegistrationSuccessPage = nameof(Views.RegistrationSuccessPage);
        public const string ConnectedDevicesPage = nameof(Views.ConnectedDevicesPage);
        public const string DeviceOptionPage = nameof(Views.DeviceOptionPage);
        public const string TellavioDevicePage = nameof(Views.TellavioDevicePage);
        public const string TellavioPairCodePage = nameof(Views.TellavioPairCodePage);
        public const string TellavioSerialNumberPage = nameof(Views.TellavioSerialNumberPage);
        public const string TellavioScanQrCode = nameof(Views.TellavioScanQrCode);
        public const string TellavioPairSuccessPage = nameof(Views.TellavioPairSuccessPage);
        public const string TellavioPinCodePage = nameof(Views.TellavioPinCodePage);
        public const string ProtectYourDevicePage = nameof(Views.ProtectYourDevicePage);
        public const string GeofencingPage = nameof(Views.GeofencingPage);
        public const string ForgotPasswordPage = nameof(Views.ForgotPasswordPage);
        public const string ForgotPasswordSuccessfulPage = nameof(Views.ForgotPasswordSuccessfulPage);
        public const string CountryCodesPage = nameof(Views.CountryCodesPage);
        public const string CommandPage = nameof(Views.CommandPage);
        public const string AccountPage = nameof(Views.AccountPage);
        public const string LogoutPage = nameof(Views.Popups.LogoutPage);
        public const string TellavioSettingsPage = nameof(Views.TellavioSettingsPage);
        public const string TellavioEnterPinCodePage = nameof(Views.TellavioEnterPinCodePage);
        public const string TellavioInstallationWizardPage = nameof(Views.TellavioInstallationWizardPage);
        public const string TellavioPairByPinCodePage = nameof(Views.TellavioPairByPinCodePage);
        public const string TellavioChoosePairingMethodPage = nameof(Views.TellavioChoosePairingMethodPage);
        public const string TellavioSecuritySettingsPage = nameof(Views.TellavioSecuritySettingsPage);
        public const string AboutAppPage = nameof(Views.AboutAppPage);
        public const string PinCodePopupPage = nameof(Views.Popups.PinCodePopupPage);
        public const string PopUpDialogPage = "PopUpDialogPage";
        public const string ChangePasswordPage = nameof(Views.ChangePasswordPage);
        public const string BleSettingsPage = nameof(Views.BleSettingsPage);
        public const string BleDFUStartPage = nameof(Views.BleDFUStartPage);
        public static string StartupPage = nameof(Views.StartupPage);
        public static string MustUpdateAppPage = nameof(Views.MustUpdateAppPage);
    }
}
