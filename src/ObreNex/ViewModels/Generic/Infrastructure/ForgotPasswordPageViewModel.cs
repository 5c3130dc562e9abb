/*
 * Collects an email address for a password reset and sends it to the account service, together
 * with the company id stored for the user's current environment. The constructor fills the display
 * texts from AppLanguage and the image from branding. The view runs SendCommand with the typed
 * email as its parameter. SendPasswordLink checks the address, builds the request and either moves
 * on to the success page or shows the service's first error in a modal dialog.
 */
#region Using Directives

using System;
using System.Linq;
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Models.UserAuth;
using ApplicationModels.Translation;
using ObreNex.Enums;
using ObreNex.Helpers;
using Prism.Commands;
using Prism.Navigation;
using Services;
using Services.ModelValidator;
using Xamarin.Forms;

#endregion

namespace ObreNex.ViewModels.Generic.Infrastructure
{
    public class ForgotPasswordPageViewModel : BaseViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IUserRepository _userRepository;
        private readonly IBrandDesign _branding;
        private readonly IEnvironmentStorage _environmentStorage;

        public ForgotPasswordPageViewModel(INavigationService navigationService,
            IAccountService accountService,
            IUserRepository userRepository,
            IBrandDesign branding,
            IEnvironmentStorage environmentStorage)
            : base(navigationService)
        {
            _accountService = accountService;
            _userRepository = userRepository;
            _branding = branding;
            _environmentStorage = environmentStorage;
            _navigationService = navigationService;

            PageTitle = AppLanguage.LoginPageForgotBtn;
            SubHeader = AppLanguage.ForgotPasswordSubHeader;
            EmailPlaceholder = AppLanguage.LoginPageEmailPlaceholder;
            Send = AppLanguage.Send;

            // The command parameter string goes straight to SendPasswordLink, so the email comes
            // from the view's command parameter and not from a bound property.
            SendCommand = new DelegateCommand<string>(SendPasswordLink);

            ImageSource = _branding.ForgotPasswordImageSource;
        }

        #region Fields

        /// <summary>
        /// Starts at 40 until something sets it, and SetProperty raises change notification when it
        /// changes.
        /// </summary>
        private int _imageSize = 40;
        private string _subHeader;
        private string _emailPlaceholder;
        private ImageSource _imageSource;

        #endregion
        #region Get/Set

        public int ImageSize
        {
            get => _imageSize;
            set => SetProperty(ref _imageSize, value);
        }

        public string SubHeader
        {
            get => _subHeader;
            set => SetProperty(ref _subHeader, value);
        }

        /// <summary>
        /// This is a plain auto-property that raises no change notification, so a later assignment
        /// would not reach a view that is already bound.
        /// </summary>
        public string Send { get; set; }

        public string EmailPlaceholder
        {
            get => _emailPlaceholder;
            set => SetProperty(ref _emailPlaceholder, value);
        }

        public ImageSource ImageSource
        {
            get => _imageSource;
            set => SetProperty(ref _imageSource, value);
        }

        #endregion

        #region Commands

        public DelegateCommand<string> SendCommand { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// async void, so the command starts it and does not wait for it, and the caller never sees
        /// its exceptions. Each failed check shows a dialog and returns before any request is sent.
        /// </summary>
        public async void SendPasswordLink(string email)
        {
            // A whitespace-only address passes this check and reaches the format check below in
            // trimmed form.
            if (string.IsNullOrEmpty(email))
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, AppLanguage.RegistrationPageEmailInvalid,
                    DialogType.Error, AppLanguage.BleOk, null, false, DialogBtnImageSet.ImageVisibleLeft);
                return;
            }

            // Only the Data flag of the validation result is read, and any other detail in that
            // result is ignored.
            if (!CredentialValidation.IsEmailValid(email.Trim()).Data)
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, AppLanguage.RegistrationPageEmailInvalid, 
                    DialogType.Error, AppLanguage.BleOk, null, false, DialogBtnImageSet.ImageVisibleLeft);
                return;
            }

            var request = new PasswordForgotRequest
            {
                email = email.Trim(),
                corpId = _environmentStorage.Get(_userRepository.CurrentEnvironment).CompanyId
            };
            // Only ResultType.Successful counts as success. Any other type shows the first error,
            // which is null when Errors is empty because of FirstOrDefault.
            var res = await _accountService.UserForgotPassword(request);
            if (res.Type == ResultType.Successful)
                NavigateAsync("ForgotPasswordSuccessfulPage");
            else
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, res.Errors.FirstOrDefault(),
                    DialogType.Error, "OK", null);
            }

        #endregion
    }
}
