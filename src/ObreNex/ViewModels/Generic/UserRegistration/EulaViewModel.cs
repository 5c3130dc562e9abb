/*
 * Shows the agreement text from the Eula.html resource and, once the user has accepted it,
 * registers the account. The constructor keeps the services and branding and schedules SetHtml,
 * which wraps the resource with the brand's CSS. NextButtonCommand runs RegisterAsync. It takes
 * the RegistrationDto saved earlier in the registration repository, adds the company id of the
 * current environment and sends it to the account service. On success the account and company id
 * are stored and the success page opens; otherwise an error dialog is shown.
 */
using System;
using System.Linq;
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.StorageDto;
using ApplicationModels.Translation;
using ObreNex.Enums;
using ObreNex.Helpers;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.UserRegistration
{
    public class EulaViewModel : BaseViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IRegistrationRepository _registrationRepository;
        private readonly IUserRepository _userRepository;
        private readonly IUserService _userService;
        private readonly IBrandDesign _branding;
        private readonly IEnvironmentStorage _envStorage;

        private HtmlWebViewSource _htmlContent;

        public HtmlWebViewSource HtmlContent
        {
            get => _htmlContent;
            set => SetProperty(ref _htmlContent, value);
        }

        private ImageSource _scrollDownImage;
        public ImageSource ScrollDownImage
        {
            get { return _scrollDownImage; }
            set { SetProperty(ref _scrollDownImage, value); }
        }

        /// <summary>
        /// Bound to the acceptance control. RegisterAsync does nothing while it is false.
        /// </summary>
        private bool _isAccepted;

        public bool IsAccepted
        {
            get { return _isAccepted; }
            set { SetProperty(ref _isAccepted, value); }
        }

        public Color HeaderColor { get; set; }

        public EulaViewModel(INavigationService navigationService, IAccountService accountService, IRegistrationRepository registrationRepository, IUserRepository userRepository, IUserService userService, IBrandDesign branding, IEnvironmentStorage envStorage) : base(navigationService)
        {
            _accountService = accountService;
            _registrationRepository = registrationRepository;
            _userRepository = userRepository;
            _userService = userService;
            _branding = branding;
            _envStorage = envStorage;
            _navigationService = navigationService;
            NextButtonCommand = new DelegateCommand(RegisterAsync);
            PageTitle = AppLanguage.EulaPageHeader;
            ScrollDownImage = _branding.ScrollDownImageSource;
            HeaderColor = _branding.HeaderColor;

            Device.BeginInvokeOnMainThread(SetHtml);
        }

        public DelegateCommand NextButtonCommand { get; set; }
        public async void RegisterAsync()
        {
            if (IsAccepted)
            {
                // The acceptance flag is stored before the registration info is checked, so it
                // stays set even when no info is found or the call below fails.
                _registrationRepository.AcceptEula = true;
                RegistrationDto regDto = _registrationRepository.RegistrationInfo;
                // RegistrationInfo is saved to the repository by UserRegistrationViewModel. If it
                // is missing, the user sees an error and nothing is sent.
                if(regDto == null)
                {
                    await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.AccountPageHeaderTile, AppLanguage.NoRegistrationInfoFound, DialogType.Error);
                    return;
                }

                // The company id comes from the environment storage entry for the user's current
                // environment. It is both sent with the request and saved on success.
                string corpId = _envStorage.Get(_userRepository.CurrentEnvironment).CompanyId;
                regDto.corpId = corpId;

                ApplicationModels.DataResult.Result<ApplicationModels.Models.UserAuth.EmailRegisterResponse> res = await _accountService.RegisterUserAsync(regDto);

                // Success also requires the returned email to equal the submitted one, compared
                // case-sensitively. The registration screen lower-cases and trims the email before
                // saving it.
                if(res.Type == ApplicationModels.DataResult.ResultType.Success && res.Data.email.Equals(regDto.Email))
                {
                    _userRepository.Account = res.Data.email;
                    _userRepository.CorpId = corpId;
                    _registrationRepository.UserInfoStoredInBackend = false;
                    NavigateAsync("RegistrationSuccessPage");
                }
                else
                {
                    // For validation and duplicate-account failures, the first error from the
                    // result is shown. Any other non-success result is reported as a connection
                    // problem.
                    if (res.Type == ApplicationModels.DataResult.ResultType.InvalidArgument || res.Type == ApplicationModels.DataResult.ResultType.AlreadyExists)
                    {
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, res.Errors.FirstOrDefault(), DialogType.Error);
                    }
                    else
                    {
                        await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, AppLanguage.ConnectionProblems, DialogType.Error);
                    }
                }
            }
        }

        private void SetHtml()
        {
            HtmlContent = new HtmlWebViewSource();
            string cssStyle = _branding.GetCssStyle();
            string content = HtmlResourceLoader.ReadResource("Eula.html");
            // The resource content becomes the body of a minimal UTF-8 document whose head holds
            // the brand CSS.
            string html = "<html><head><meta http-equiv=\"content-type\" content=\"text/html; charset=UTF-8\"><style>" + cssStyle + "</style></head><body>" + content + "</body></html>";
            HtmlContent.Html = html;
        }
    }
} 
