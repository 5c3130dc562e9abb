/*
 * Signs the user in with an email and password, either typed or remembered in the user repository,
 * plus the company id of the selected environment. On success it stores the tokens, the identity
 * and the credentials in the user repository and resets navigation to ConnectedDevicesPage. After
 * the first login that still has registration data pending, it pushes that profile and any consent
 * to the backend. Otherwise it refreshes the stored user name. Picking an environment rebuilds the
 * account, user and consent services, and OnNavigatedTo starts an automatic login when the page is
 * reached with no parameters.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Models.User;
using ApplicationModels.Models.UserAuth;
using ApplicationModels.StorageDto;
using ApplicationModels.Translation;
using Acr.UserDialogs;
using ObreNex.Enums;
using ObreNex.Helpers;
using Prism.Commands;
using Prism.Navigation;
using Services;
using Xamarin.Essentials;
using Xamarin.Forms;



#endregion

namespace ObreNex.ViewModels.Generic.Infrastructure
{
    public class LoginPageViewModel : BaseViewModel, INavigatedAware
    {
        private IAccountService _accountService;
        private IUserService _userService;
        private IConsentService _consentService;
        private readonly IUserRepository _userRepository;
        private readonly IRegistrationRepository _registrationRepository;
        private readonly IEnvironmentStorage _storage;
        private string _emailText;
        private string _passwordText;
        private string _pickedEnvironment;
        private List<string> _environments;
        /// <summary>
        /// The setter writes through to the repository's CurrentEnvironment and rebuilds the
        /// services, so later logins go to the picked environment. A null value still updates the
        /// backing field through SetProperty but leaves the repository and the services unchanged.
        /// </summary>
        public string PickedEnvironment
        {
            get => _pickedEnvironment;
            set
            {
                SetProperty(ref _pickedEnvironment, value);
                if (value == null) return;
                _userRepository.CurrentEnvironment = value;
                _pickedEnvironment = value;
                if (!string.IsNullOrEmpty(value)) RecreateServices();
            }
        }

        /// <summary>
        /// Replaces the injected instances with new ones built on the same repository and storage,
        /// which is why these three service fields are not readonly.
        /// </summary>
        private void RecreateServices()
        {
            _accountService = new AccountService(_userRepository, _storage);
            _userService = new UserService(_userRepository, _storage);
            _consentService = new ConsentService(_userRepository, _storage);
        }

        public List<string> Environments
        {
            get => _environments;
            set => SetProperty(ref _environments, value);
        }

        /// <summary>
        /// Set to false in the constructor, and OnNavigatedTo loads and selects an environment only
        /// while it is true.
        /// </summary>
        public bool EnvironmentPickerIsVisible { get; set; }

        public DelegateCommand<string> NavigateCommand { get; }
        public DelegateCommand LoginCommand { get; }

        public LoginPageViewModel(INavigationService navigationService,
            IAccountService accountService,
            IUserService userService,
            IConsentService consentService,
            IUserRepository userRepository,
            IRegistrationRepository registrationRepository,
            IBrandDesign branding,
            IEnvironmentStorage storage)
            : base(navigationService)
        {
            BackgroundColor = branding.BackgroundColor;
            _navigationService = navigationService;
            _accountService = accountService;
            _userService = userService;
            _consentService = consentService;
            _userRepository = userRepository;
            _registrationRepository = registrationRepository;
            _storage = storage;
            EnvironmentPickerIsVisible = false;

            NavigateCommand = new DelegateCommand<string>(NavigateAsync);
            // The lambda reads EmailText and PasswordText when the command runs, so it uses the
            // values bound at that moment.
            LoginCommand = new DelegateCommand(() => AttemptLogin(EmailText, PasswordText));
        }

        #region Get/Set

        public string CorpId { get; set; }

        public string EmailText
        {
            get => _emailText;
            set => SetProperty(ref _emailText, value);
        }

        public string PasswordText
        {
            get => _passwordText;
            set => SetProperty(ref _passwordText, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the remembered account and password into the bound fields only when both are
        /// non-empty. The result tells OnNavigatedTo whether to attempt an automatic login.
        /// </summary>
        private bool FetchPreviousCredentials()
        {
            var account = _userRepository.Account;
            var password = _userRepository.Password;
            if (!string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(password))
            {
                EmailText = account;
                PasswordText = password;
                return true;
            }

            return false;
        }

        /// <summary>
        /// async void, started by LoginCommand and by OnNavigatedTo, and neither waits for it. An
        /// empty email or an empty password each shows its own dialog and stops before any network
        /// call.
        /// </summary>
        public async void AttemptLogin(string email, string password)
        {
            if (string.IsNullOrEmpty(email))
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.LoginPageHeader, AppLanguage.EmailEmpty,
                    DialogType.Error, "OK", null);
                return;
            }

            if (string.IsNullOrEmpty(password))
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.LoginPageHeader, AppLanguage.PasswordEmpty,
                    DialogType.Error, "OK", null);
                return;
            }

            // The null-conditional leaves corp null when storage has no entry for the current
            // environment, and the request is still sent with a null corpId.
            var corp = _storage.Get(_userRepository.CurrentEnvironment)?.CompanyId;
            var loginModel = new UserAuthRequest
            {
                corpId = corp,
                email = email.ToLower().Trim(),
                password = password
            };

            // The loading indicator stays up for the whole block, including the follow-up backend
            // calls and the error dialog call, and it is disposed when the using block ends.
            using (UserDialogs.Instance.Loading())
            {
                var res = await _accountService.LoginAsync(loginModel);
                // Success here means an empty Errors collection, not a check of res.Type as in the
                // other calls.
                if (!res.Errors.Any())
                {
                    // The stored account is the normalized email. The password is kept so that
                    // FetchPreviousCredentials can replay the login on a later visit.
                    _userRepository.Account = loginModel.email;
                    _userRepository.CorpId = loginModel.corpId;
                    _userRepository.Uid = res.Data.userId;
                    _userRepository.AccessToken = res.Data.accessToken;
                    _userRepository.RefreshToken = res.Data.refreshToken;
                    _userRepository.AuthString = res.Data.authorize;
                    _userRepository.LastLogin = DateTime.Now;
                    _userRepository.TokenTime = res.Data.expireIn;
                    _userRepository.Password = loginModel.password;
                    // The profile is pushed only when it is not yet marked as stored and
                    // registration data exists. Consent is sent only in this same branch, after
                    // the profile call and whatever that call returned.
                    if (!_registrationRepository.UserInfoStoredInBackend && _registrationRepository.RegistrationInfo != null)
                    {
                        await StoreRegisterInformationInBackendAsync();
                        if (_registrationRepository.ConsentInfo != null)
                        {
                            await StoreConsentInformationAsync();
                        }
                    }
                    else
                    {
                        // If fetching the user info does not succeed, the name stored earlier in
                        // the repository is kept.
                        var userRes = await _userService.GetUserInfo(_userRepository.Uid);
                        if (userRes.Type == ResultType.Successful)
                        {
                            _userRepository.Name = userRes.Data.Name;
                        }
                    }
                   
                    // Navigates to the new root whether or not the registration, consent or
                    // user-info calls succeeded.
                    NavigateNewRootAsync("ConnectedDevicesPage");
                } 
                else
                    await PopupDialogHelper.ShowModal(_navigationService,
                        AppLanguage.Error, res.Errors.FirstOrDefault(), DialogType.Error,
                        AppLanguage.OK);
            }
        }

        /// <summary>
        /// The result of SetConsentInformationAsync is not checked.
        /// </summary>
        private async Task StoreConsentInformationAsync()
        {
            var consent = _registrationRepository.ConsentInfo;
            await _consentService.SetConsentInformationAsync(consent, _userRepository.Uid);
        }

        /// <summary>
        /// Builds the DTO from the repository values that AttemptLogin has just saved, so it must
        /// run after those assignments. The stored flag is set only when the result is Successful
        /// and its Data is true, so any other outcome is retried at the next login.
        /// </summary>
        private async Task StoreRegisterInformationInBackendAsync()
        {
            var user = new UserDto
            {
                UserId = _userRepository.Uid,
                City = _registrationRepository.RegistrationInfo.City,
                CorpId = _userRepository.CorpId,
                Email = _userRepository.Account,
                Name = _registrationRepository.RegistrationInfo.Name,
                PhoneNumber = _registrationRepository.RegistrationInfo.PhoneNumber,
                PhoneZone = _registrationRepository.RegistrationInfo.CountryCode
            };
            var regRes = await _userService.SetUserInfoAsync(user);
            if(regRes.Type == ResultType.Successful)
            {
                if(regRes.Data)
                {
                    _registrationRepository.UserInfoStoredInBackend = true;
                    _userRepository.Name = user.Name;
                }
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // When the current navigation URI contains "useModalNavigation", GoBack=Yes is added.
            // StartupViewModel skips its logged-in redirect whenever a GoBack key is present.
            var path = _navigationService.GetNavigationUriPath();
            if (path.Contains("useModalNavigation")) parameters.Add("GoBack", "Yes");
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // check if must update app
            if (parameters.TryGetValue("MustUpdateApp", out bool mustUpdate)) 
            {
                // Version is optional, and without it the message format gets an empty string.
                var versionText = parameters.TryGetValue("Version", out Version ver) ? ver.ToString() : string.Empty;
                // The dialog is not awaited, and this branch skips the automatic login entirely.
                PopupDialogHelper.ShowModal(_navigationService, AppLanguage.ApplicationTitle,
                    string.Format(AppLanguage.MustUpdateApp, versionText), DialogType.Warning, AppLanguage.OK);
            }
            else
            {
                // The automatic login runs only when the page is reached with no parameters at
                // all. It is posted to the main thread because it sets bound properties and can
                // show dialogs.
                if (parameters.Count == 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (EnvironmentPickerIsVisible)
                        {
                            Environments = _storage.EnvironmentList();
                            // SingleOrDefault gives null when the current environment is not
                            // listed, and it throws if the environment is listed twice. On null
                            // the setter returns early, and only the email prefill runs.
                            PickedEnvironment = Environments.SingleOrDefault(x => x == _userRepository.CurrentEnvironment);
                            if(PickedEnvironment == null)
                            {
                                SetDefaultValuesInUI();
                                return;
                            }
                        }
                        // Saved credentials trigger a login that is not awaited. Without them,
                        // only the email is prefilled.
                        if (FetchPreviousCredentials()) AttemptLogin(EmailText, PasswordText);
                        else
                        {
                            SetDefaultValuesInUI();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Prefills the email only while an access token is still stored, and the password field is
        /// left as it is.
        /// </summary>
        private void SetDefaultValuesInUI()
        {
            if (!string.IsNullOrEmpty(_userRepository.AccessToken))
            {
                EmailText = _userRepository.Account;
            }
        }

        #endregion
    }
}
