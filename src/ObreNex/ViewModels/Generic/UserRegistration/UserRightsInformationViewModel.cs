/*
 * Shows the UserRights.html text and lets the user continue once they have accepted it. SetHtml,
 * scheduled on the main thread by the constructor, wraps the resource in a page styled with the
 * brand CSS. NextClick records the acceptance in the registration repository and opens the consent
 * page. While IsAcceptedAll is false, NextClick does nothing.
 */
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.Models.Consent;
using ApplicationModels.Translation;
using ObreNex.Helpers;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.UserRegistration
{
    public class UserRightsInformationViewModel : BaseViewModel
    {
        #region Private
        private readonly IAccountService _accountService;
        private readonly IBrandDesign _branding;
        private readonly IRegistrationRepository _registrationRepository;
        private bool _isAccepted;
        #endregion

        #region Public
        public bool IsAcceptedAll
        {
            get { return _isAccepted; }
            set { SetProperty(ref _isAccepted, value); }
        }

        private HtmlWebViewSource _htmlContent;
        public HtmlWebViewSource HtmlContent
        {
            get { return _htmlContent; }
            set { SetProperty(ref _htmlContent, value); }
        }

        public Color HeaderColor { get; set; }
        public DelegateCommand NextButtonCommand { get; set; }
        #endregion

        #region Ctor
        public UserRightsInformationViewModel(INavigationService navigationService, IAccountService accountService, IBrandDesign branding, IRegistrationRepository registrationRepository) : base(navigationService)
        {
            _navigationService = navigationService;
            _accountService = accountService;
            _branding = branding;
            _registrationRepository = registrationRepository;
            HeaderColor = _branding.HeaderColor;
            NextButtonCommand = new DelegateCommand(NextClick);
            PageTitle = AppLanguage.UserRightsPageHeader;
            // Starts unchecked on each new instance, so the user has to accept again every time
            // the page is created.
            IsAcceptedAll = false;

            Device.BeginInvokeOnMainThread(SetHtml);
        }
        #endregion

        #region Methods
        private void SetHtml()
        {
            HtmlContent = new HtmlWebViewSource();
            string cssStyle = _branding.GetCssStyle();
            string content = HtmlResourceLoader.ReadResource("UserRights.html");
            // Same wrapping as the EULA page: a UTF-8 document whose head holds the brand CSS and
            // whose body is the resource content.
            string html = "<html><head><meta http-equiv=\"content-type\" content=\"text/html; charset=UTF-8\"><style>" + cssStyle + "</style></head><body>" + content + "</body></html>";
            HtmlContent.Html = html;
        }
        #endregion

        #region Command Actions
        public async void NextClick()
        {
            if (IsAcceptedAll)
            {
                // Stored in the shared registration repository before moving to the consent page.
                _registrationRepository.AcceptUserInformation = true;
                NavigateAsync("ConsentPage");
            }
        }
        #endregion
    }
}
