/*
 * Runs a general dialog that is set up entirely by navigation parameters. OnNavigatingTo reads the
 * header, text, OK caption, cancel visibility, picture and arrow choice before the page shows.
 * Either button navigates back through Close. The caller receives isCanceled, plus the operation
 * string it passed in, so it can tell which of its dialogs answered.
 */
using ApplicationInterfaces.Brandings;
using ApplicationModels.Translation;
using ObreNex.Enums;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Popup
{
    public class PopUpDialogViewModel : Generic.BaseViewModel, INavigatingAware
    {
        private string _operation;
        private string _headerText;
        private string _subHeaderText;
        private string _btnOkText;
        private bool _isBtnCancelVisible;
        private ImageSource _dialogImage;
        private ImageSource _btnOkImageLeft;
        private ImageSource _btnOkImageRight;

        public PopUpDialogViewModel(INavigationService navigationService, IBrandDesign brandDesign) : base(navigationService)
        {
            CloseImageSource = brandDesign.CloseButtonImageSource;
            BtnCancelText = AppLanguage.BleCancel;
            // OK reports isCanceled false and Cancel reports true. Otherwise both buttons do the
            // same thing: go back.
            BtnOkPress = new DelegateCommand(() => Close(false));
            BtnCancelPress = new DelegateCommand(() => Close(true));
        }

        public DelegateCommand BtnOkPress { get; }
        public DelegateCommand BtnCancelPress { get; }
        public string HeaderText { get => _headerText; set => SetProperty(ref _headerText, value); }
        public string SubHeaderText { get => _subHeaderText; set => SetProperty(ref _subHeaderText, value); }
        public string BtnOkText { get => _btnOkText; set => SetProperty(ref _btnOkText, value); }
        public string BtnCancelText { get; }
        /// <summary>
        /// IsHeadBtnCancelVisible mirrors this value, so its change is raised here too, and only
        /// when SetProperty reports a real change. Without this, a binding to it would go stale.
        /// </summary>
        public bool IsBtnCancelVisible { get => _isBtnCancelVisible; set { if (SetProperty(ref _isBtnCancelVisible, value)) RaisePropertyChanged(nameof(IsHeadBtnCancelVisible)); } }
        public bool IsHeadBtnCancelVisible => IsBtnCancelVisible;
        public ImageSource CloseImageSource { get; }
        public ImageSource DialogImage { get => _dialogImage; set => SetProperty(ref _dialogImage, value); }
        public ImageSource BtnOKImageLeft { get => _btnOkImageLeft; set => SetProperty(ref _btnOkImageLeft, value); }
        public ImageSource BtnOKImageRight { get => _btnOkImageRight; set => SetProperty(ref _btnOkImageRight, value); }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            // A key that is absent leaves the default value: null for the strings, false for
            // showCancel, and the zero value of the two enums.
            parameters.TryGetValue("header", out string header);
            parameters.TryGetValue("text", out string text);
            parameters.TryGetValue("okText", out string okText);
            parameters.TryGetValue("showCancel", out bool showCancel);
            parameters.TryGetValue("dialogType", out DialogType dialogType);
            parameters.TryGetValue("imageSet", out DialogBtnImageSet imageSet);
            HeaderText = header;
            SubHeaderText = text;
            // With no okText, the button falls back to the translated OK.
            BtnOkText = okText ?? AppLanguage.OK;
            IsBtnCancelVisible = showCancel;
            // The file name is the enum member's name plus ".png"; a member named Warning would
            // load "Warning.png". The zero check above leaves the picture unset when no type was
            // given.
            if (dialogType != DialogType.None) DialogImage = ImageSource.FromFile(dialogType + ".png");
            // Only one arrow can be chosen. Any other imageSet value leaves both arrows unset.
            if (imageSet == DialogBtnImageSet.ImageVisibleLeft) BtnOKImageLeft = ImageSource.FromFile("ArrowLeft.png");
            if (imageSet == DialogBtnImageSet.ImageVisibleRight) BtnOKImageRight = ImageSource.FromFile("ArrowRight.png");
            // This is kept only so that Close can echo it back. A missing key sets the field to
            // null.
            parameters.TryGetValue("operation", out _operation);
        }

        private async void Close(bool isCanceled)
        {
            var parameters = new NavigationParameters { { "isCanceled", isCanceled } };
            // isCanceled is always sent, but operation is added only when the opener supplied one.
            // The page returned to receives these parameters in its navigated-to handling.
            if (_operation != null) parameters.Add("operation", _operation);
            await _navigationService.GoBackAsync(parameters);
        }
    }
}
