/*
 * Shows a multi-page installation guide in a web view, one remote page at a time. PopulateHtmlList
 * fills the ordered page names, and _currentIndex selects the page that SetHtml builds a URL for,
 * using the device's two-letter language code. NextClick and PreviousClick move the index and
 * refresh the source. Stepping past the last page, or using CloseCommand, replaces the navigation
 * stack with the connected devices page. IsNotFirstPage tells the view whether the back control
 * applies.
 */
using ApplicationInterfaces.Brandings;
using ApplicationInterfaces.DependencyServices;
using ApplicationInterfaces.PairingDevice;
using ApplicationInterfaces.Repositories;
using ObreNex.Enums;
using Prism.Commands;
using Prism.Navigation;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.Tellavio
{
    public class TellavioInstallationGuideViewModel : BaseViewModel
    {
        private WebViewSource _htmlContent;
        public WebViewSource HtmlContent
        {
            get { return _htmlContent; }
            set { SetProperty(ref _htmlContent, value); }
        }

        /// <summary>
        /// Index into HtmlPages. It starts at the first page, and PreviousClick keeps it at or
        /// above zero.
        /// </summary>
        private int _currentIndex = 0;
        private ImageSource _closeImageSource;
        public ImageSource CloseImageSource
        {
            get { return _closeImageSource; }
            set { SetProperty(ref _closeImageSource, value); }
        }
        private bool _isNotFirstPage;
        public bool IsNotFirstPage
        {
            get { return _isNotFirstPage; }
            set { SetProperty(ref _isNotFirstPage, value); }
        }

        public DelegateCommand NextCommand { get;}
        public DelegateCommand PreviousCommand { get; }
        public DelegateCommand CloseCommand { get; }

        private List<string> HtmlPages { get; set; }
        public TellavioInstallationGuideViewModel(INavigationService navigationService, IBrandDesign branding) : base(navigationService)
        {
            CloseImageSource = branding.CloseButtonImageSource;
            PageTitle = ApplicationModels.Translation.AppLanguage.InstallationWizardHeading;
            NextCommand = new DelegateCommand(NextClick);
            PreviousCommand = new DelegateCommand(PreviousClick);
            CloseCommand = new DelegateCommand(CloseWizard);
            // The list must exist before SetHtml runs, because SetHtml indexes into it.
            PopulateHtmlList();
            // Deferred to the main thread so the first page source is assigned there after
            // construction.
            Device.BeginInvokeOnMainThread(SetHtml);
        }

        private void CloseWizard()
        {
            NavigateNewRootAsync("ConnectedDevicesPage");
        }

        private void NextClick()
        {
            _currentIndex++;
            if (_currentIndex != 0)
                IsNotFirstPage = true;
            // With eleven pages the last index is 10. Pressing next on it makes the index 11, and
            // since 10 < 11 holds, the wizard closes instead of reading past the end of the list.
            if (HtmlPages.Count - 1 < _currentIndex)
            {
                NavigateNewRootAsync("ConnectedDevicesPage");
                return;
            }
            SetHtml();
        }

        private void PreviousClick()
        {
            // Pressing previous on index 1 gives 0 and hides the back control. On index 0 it gives
            // -1, which is clamped back to 0, and the first page is loaded again.
            _currentIndex--;
            if (_currentIndex == 0)
                IsNotFirstPage = false;
            if (_currentIndex < 0)
                _currentIndex = 0;
            if (_currentIndex < 0) return;
            SetHtml();
        }

        private void SetHtml()
        {
            UrlWebViewSource htmlSource = new UrlWebViewSource();
            string twoLetterISOLanguageName = GetLanguageCode();
            // The language code and the page name are inserted as path segments; for example, a
            // German culture at index 2 gives "de" and "page3".
            htmlSource.Url = "https://installationguide.example/robotic/" + twoLetterISOLanguageName + "/quickguide/" + GetHtmlPage();
            HtmlContent = htmlSource;
        }

        private string GetLanguageCode()
        {
            // Resolved through DependencyService each time a page is loaded.
            CultureInfo currentCultureInfo = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            return currentCultureInfo.TwoLetterISOLanguageName;
        }

        private string GetHtmlPage()
        {
            return HtmlPages[_currentIndex];
        }

        /// <summary>
        /// The order here is the order in which the guide is shown. Adding or removing an entry
        /// changes where NextClick ends the wizard.
        /// </summary>
        private void PopulateHtmlList()
        {
            HtmlPages = new List<string>();
            HtmlPages.Add("page1");
            HtmlPages.Add("page2");
            HtmlPages.Add("page3");
            HtmlPages.Add("page4");
            HtmlPages.Add("page5");
            HtmlPages.Add("page6");
            HtmlPages.Add("page7");
            HtmlPages.Add("page8");
            HtmlPages.Add("page9");
            HtmlPages.Add("page10");
            HtmlPages.Add("page11");
        }
    }
}
