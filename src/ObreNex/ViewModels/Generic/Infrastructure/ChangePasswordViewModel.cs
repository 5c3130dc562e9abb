/*
 * Changes the signed-in user's password through ChangeCommand. The command checks three things in
 * order: the old password is present, the two new entries match, and CredentialValidation accepts
 * the new one. Each failed check shows an error popup and stops the command. On success it logs in
 * again with the new password, so the user repository holds new tokens and the new password. It
 * then replaces the navigation stack with ConnectedDevicesPage. The three text properties are
 * bound from the view and are read only when the command runs.
 */
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Translation;
using ObreNex.Enums;
using ObreNex.Helpers;
using Services.ModelValidator;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.Infrastructure
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        private readonly IUserService _userService;
        private readonly IUserRepository _userRepository;
        private readonly IAccountService _accountService;
        public string OldPasswordText
        {
            get => _oldPasswordText;
            set => SetProperty(ref _oldPasswordText, value, nameof(OldPasswordText));
        }

        public string PasswordText
        {
            get => _passwordText;
            set => SetProperty(ref _passwordText, value, nameof(PasswordText));
        }

        public string RepeatPasswordText
        {
            get => _repeatPasswordText;
            set => SetProperty(ref _repeatPasswordText, value, nameof(RepeatPasswordText));
        }

        /// <summary>
        /// Read from the branding once in the constructor; it has no setter, so it never changes
        /// afterwards.
        /// </summary>
        public Color BackgroundColor { get; }
        public DelegateCommand ChangeCommand { get; }

        private string _oldPasswordText;
        private string _passwordText;
        private string _repeatPasswordText;

        public ChangePasswordViewModel(INavigationService navigationService, 
            IPageDialogService pageDialogService, 
            IUserService userService,
            IUserRepository userRepository,
            IAccountService accountService,
            IBrandDesign brandDesign) : base(navigationService)
        {
            PageTitle = AppLanguage.ChangePassword;
            BackgroundColor = brandDesign.BackgroundColor;
            _userService = userService;
            _userRepository = userRepository;
            _accountService = accountService;
            ChangeCommand = new DelegateCommand(ChangePassword);
        }

        /// <summary>
        /// The checks run in order and the first failure ends the command. For example, an empty
        /// old password shows OldPasswordEmpty even when the two new entries also differ.
        /// </summary>
        private async void ChangePassword()
        {
            if (string.IsNullOrEmpty(OldPasswordText))
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.ChangePassword, AppLanguage.OldPasswordEmpty,
                    DialogType.Error, "OK");
                return;
            }

            // The comparison is exact, so case and whitespace count. Two null entries count as
            // equal and go on to the strength check.
            if (PasswordText != RepeatPasswordText)
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.ChangePassword, AppLanguage.RegistrationPagePasswordsNoMatch,
                    DialogType.Error, "OK");
                return;
            }
            var validation = CredentialValidation.IsPasswordValid(PasswordText);
            if (validation.Type == ResultType.Success)
            {
                var res = await _userService.ChangePasswordAsync(OldPasswordText, PasswordText);
                // Any false result shows the same ConnectionProblems message, whatever the
                // service's reason was.
                if (res.Data)
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.ChangePassword, AppLanguage.ChangePasswordSuccess,DialogType.Information, AppLanguage.OK);
                    // Awaited before the root reset, so the repository's tokens and password are
                    // already updated when ConnectedDevicesPage loads.
                    await Login();
                    NavigateNewRootAsync("ConnectedDevicesPage");
                }
                else
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.ChangePassword, AppLanguage.ConnectionProblems, DialogType.Error, "OK");
                }
            }
            else
            {
                // Each validation error goes on its own line under the "too weak" heading.
                var errors = string.Join(System.Environment.NewLine, validation.Errors);
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.ChangePassword, AppLanguage.RegistrationPagePasswordTooWeak + System.Environment.NewLine + errors, DialogType.Error, "OK");
            }
        }

        /// <summary>
        /// Logs in with the stored corporate id, the stored account and the new password. On
        /// success it stores the access token, refresh token and password in the user repository. A
        /// non-success result leaves the repository unchanged and is not reported to the user.
        /// Exceptions are written to the console and then rethrown.
        /// </summary>
        private async System.Threading.Tasks.Task Login()
        {
            try
            {
                var req = new ApplicationModels.Models.UserAuth.UserAuthRequest()
                {
                    corpId = _userRepository.CorpId,
                    email = _userRepository.Account,
                    password = PasswordText
                };

                Result<ApplicationModels.Models.UserAuth.UserAuthResponse> response = await _accountService.LoginAsync(req);

                if (response.Type == ResultType.Success)
                {
                    _userRepository.AccessToken = response.Data.accessToken;
                    _userRepository.RefreshToken = response.Data.refreshToken;
                    _userRepository.Password = PasswordText;
                }
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e);
                throw;
            }

        }

    }
}
