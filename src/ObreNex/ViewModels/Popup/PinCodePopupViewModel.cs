/*
 * Runs the PIN entry popup and returns its result to the opening page through navigation
 * parameters. In single-entry mode OK returns the typed PIN at once. With repeatInput true the PIN
 * must be typed twice: a match is returned, and a mismatch clears both entries and starts over.
 * The parameters received on arrival are reused for the way back, with PinCode or isCanceled added
 * and any operation value copied.
 */
using ApplicationInterfaces.Brandings;
using ObreNex.ViewDTO;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Popup
{
    public class PinCodePopupViewModel : Generic.BaseViewModel, INavigationAware, INavigatedAware, INavigatingAware
    {
        INavigationParameters _inParameters;
        /// <summary>
        /// First entry in repeat mode, compared against the second.
        /// </summary>
        string _previousPinEntered;
        /// <summary>
        /// Set from the repeatInput parameter; selects double entry.
        /// </summary>
        bool _repeat;
        bool _showSubHeader = true;
        private bool _isFirstTry = true;
        private string _operation;


        #region -----------------Public Bind Properties-----------------

        public DelegateCommand CheckPin { get; }
        public DelegateCommand Cancel { get; }
        public string PinCodeText { get => _pinCodeText; set => SetProperty(ref _pinCodeText, value); }
        public string PinCodeHeader { get => _pinCodeHeader; set => SetProperty(ref _pinCodeHeader, value); }
        public bool ShowSubHeader { get => _showSubHeader; set => SetProperty(ref _showSubHeader, value); }
        public bool IsFirstTry { get => _isFirstTry; set => SetProperty(ref _isFirstTry, value); }
        public bool IsPinMissmatch { get => _isPinMissmatch; set => SetProperty(ref _isPinMissmatch, value); }

        public string PreviousPinEntered { get => _previousPinEntered; set => SetProperty(ref _previousPinEntered, value); }

        public Color OkColor { get; set; }

        string _pinCodeText;
        string _pinCodeHeader;
        bool _isPinMissmatch;
        ImageSource _closeXImage;
        public ImageSource CloseXImage { get => _closeXImage; set => SetProperty(ref _closeXImage, value); }

        string _subHeaderText;
        public string SubHeaderText { get => _subHeaderText; set => SetProperty(ref _subHeaderText, value); }
        #endregion

        #region -----------------Constructor(s)-----------------

        public PinCodePopupViewModel(INavigationService navigationService, IBrandDesign brandDesign) : base(navigationService)
        {
            Cancel = new DelegateCommand(OnCancel);
            CheckPin = new DelegateCommand(DoCheckPin);
            CloseXImage = brandDesign.CloseButtonImageSource;
            SubHeaderText = ApplicationModels.Translation.AppLanguage.TellavioPinCodePageSubHeader;
            OkColor = brandDesign.BackgroundColor;
        }

        #endregion

        #region -----------------Public Methods-----------------

        /// <summary>
        /// In repeat mode the first OK stores the PIN and sets IsFirstTry to false, and the second
        /// OK returns the PIN only on a match. For example, "1234" then "1234" goes back with
        /// "1234", while "1234" then "1235" clears both and waits for a new first entry.
        /// </summary>
        private async void DoCheckPin()
        {
            if (_repeat)
            {
                string pin = await checkRepeat();
                if (!IsFirstTry && !IsPinMissmatch) OnNavigateBack(pin);
                else if (!IsPinMissmatch) IsFirstTry = false;
            }
            else
            {
                OnNavigateBack(_pinCodeText);
            }
        }

        /// <summary>
        /// Nothing is awaited here; it returns null for a first entry and for a mismatch, and
        /// returns the PIN only when the second entry equals the stored first.
        /// </summary>
        async Task<string> checkRepeat()
        {
            if (!string.IsNullOrEmpty(_previousPinEntered))
            {
                if (_previousPinEntered != _pinCodeText)
                {
                    IsPinMissmatch = true;
                    PinCodeText = string.Empty;
                    PreviousPinEntered = string.Empty;
                    IsFirstTry = true;
                }
                else
                {
                    IsPinMissmatch = false;
                    return _pinCodeText;
                }
            }
            else
            {
                IsPinMissmatch = false;
                PreviousPinEntered = PinCodeText;
                PinCodeText = string.Empty;
            }
            return null;
        }

        #endregion

        #region -----------------Interface Implementation-----------------
        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// In repeat mode the header asks to set a PIN. Otherwise, with a deviceName, the subheader
        /// becomes action plus name, e.g. action "Start" and name "Mower" give "Start: Mower"; with
        /// no action it shows only the name. Without a deviceName the subheader is hidden.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            _inParameters = parameters;
            // When the key is absent, _repeat keeps its earlier value.
            if (parameters.TryGetValue("repeatInput", out bool repeat)) _repeat = repeat;
            if (_repeat)
            {
                PinCodeHeader = ApplicationModels.Translation.AppLanguage.TellavioSetPinCodePageHeader;
                ShowSubHeader = true;
            }
            else
            {
                if (parameters.TryGetValue("deviceName", out string deviceName))
                {
                    if (parameters.TryGetValue("action", out string action)) action += ": ";
                    PinCodeHeader = ApplicationModels.Translation.AppLanguage.TellavioPinCodePageHeader;
                    SubHeaderText = action + deviceName;
                    ShowSubHeader = true;
                }
                else
                {
                    PinCodeHeader = ApplicationModels.Translation.AppLanguage.TellavioPinCodePageHeader;
                    ShowSubHeader = false;
                }
            }
            if (parameters.TryGetValue("operation", out string operation))
            {
                _operation = operation;
            }
        }

        #endregion

        #region -----------------Private helpers-----------------
        /// <summary>
        /// Unlike OnNavigateBack, it sends a new parameter set holding only isCanceled, so the
        /// operation value is not returned.
        /// </summary>
        private async void OnCancel()
        {
            await _navigationService.GoBackAsync(new NavigationParameters() { { "isCanceled", true } });
        }
        /// <summary>
        /// Adds to the parameters received on arrival, so the opening page also gets back values it
        /// sent, such as deviceName; a null PIN is reported as isCanceled.
        /// </summary>
        private async void OnNavigateBack(string pin)
        {
            if (pin != null) _inParameters.Add("PinCode", pin);
            else _inParameters.Add("isCanceled", true);

            if (!string.IsNullOrEmpty(_operation)) _inParameters.Add("operation", _operation);

            await _navigationService.GoBackAsync(_inParameters);
        }
        #endregion
    }
}
