/*
 * Collects the fields for a new account and stores them for the following registration pages. The
 * constructor pre-selects a dialling code by matching the current region's display name against
 * the country code list. OnNavigatedTo replaces that code with the one chosen on the country code
 * page. NextButtonClicked checks the email, the password match and the password strength in that
 * order, normalises the email, saves a RegistrationDto to the registration repository and moves to
 * the user rights page. Separate commands ask the account service to send email or SMS
 * verification codes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using ApplicationInterfaces.DependencyServices;
using ApplicationInterfaces.Repositories;
using ApplicationInterfaces.Services;
using ApplicationModels.DataResult;
using ApplicationModels.Models.Geography;
using ApplicationModels.StorageDto;
using ApplicationModels.Translation;
using ObreNex.Enums;
using ObreNex.Helpers;
using ObreNex.ViewModels.ViewDTO;
using Prism.Commands;
using Prism.Navigation;
using Services.ModelValidator;
using Xamarin.Forms;

namespace ObreNex.ViewModels.Generic.UserRegistration
{
    public class UserRegistrationViewModel : BaseViewModel, INavigatedAware
    {
        private string _email;
        private string _name;
        private string _password;
        private string _phoneNumber;
        private string _street;
        private string _street2;
        private string _zipCode;
        private string _state;
        private Country _country;
        private bool _toSAccepted = false;
        private readonly IAccountService _accountService;
        private readonly IUserRepository _userRepository;
        private readonly IRegistrationRepository _registrationRepository;
        private readonly IGeographyService _geographyService;
        private readonly IUserService _userService;

        private string _smsVerificationCode;
        private string _emailVerificationCode;

        private string _repeatPassword;

        private string _countryCode;

        private bool _isLoaded;
        private ObservableCollection<Country> _countries;

        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { SetProperty(ref _phoneNumber, value); }
        }

        public string Street
        {
            get { return _street; }
            set { SetProperty(ref _street, value); }
        }

        public string Street2
        {
            get { return _street2; }
            set { SetProperty(ref _street2, value); }
        }

        public string ZipCode
        {
            get { return _zipCode; }
            set { SetProperty(ref _zipCode, value); }
        }

        public string State
        {
            get { return _state; }
            set { SetProperty(ref _state, value); }
        }

        public Country Country
        {
            get { return _country; }
            set { SetProperty(ref _country, value); }
        }

        public ObservableCollection<Country> Countries
        {
            get { return _countries; }
            set { SetProperty(ref _countries, value); }
        }
        public string CountryCode
        {
            get { return _countryCode; }
            set { SetProperty(ref _countryCode, value); }
        }

        public string EmailVerificationCode
        {
            get { return _emailVerificationCode; }
            set { SetProperty(ref _emailVerificationCode, value); }
        }

        public string SmsVerificationCode
        {
            get { return _smsVerificationCode; }
            set { SetProperty(ref _smsVerificationCode, value); }
        }

        public string RepeatPassword
        {
            get { return _repeatPassword; }
            set { SetProperty(ref _repeatPassword, value); }
        }
        
        public DelegateCommand NextCommand { get; }
        public DelegateCommand NavigateToCountryCodeCommand { get; }
        public DelegateCommand GetEmailVerificationCode { get; }
        public DelegateCommand GetSmsVerificationCode { get; }

        public UserRegistrationViewModel(IAccountService accountService, INavigationService navigationService, IUserService userService, IUserRepository userRepository, IRegistrationRepository registrationRepository, IGeographyService geographyService) : base(navigationService)
        {
            PageTitle = AppLanguage.RegistrationPageHeader;
            _navigationService = navigationService;

            _accountService = accountService;
            _userService = userService;
            _userRepository = userRepository;
            _registrationRepository = registrationRepository;
            _geographyService = geographyService;

            NextCommand = new DelegateCommand(NextButtonClicked);
            NavigateToCountryCodeCommand = new DelegateCommand(NavCountryCode);
            GetEmailVerificationCode = new DelegateCommand(GetEmailCode);
            GetSmsVerificationCode = new DelegateCommand(GetSmsCode);

            // RegionInfo.CurrentRegion.DisplayName is the localised name of the current region. A
            // match only happens when it equals a Country text in the list exactly; otherwise
            // CountryCode stays unset until the user picks one.
            string region = RegionInfo.CurrentRegion.DisplayName;

            List<CountryCodeDto> allCountryList = CountryCodesHelper.GetCountryCodeData();
            // SingleOrDefault throws if two entries share the same country name, so the list must
            // keep country names unique.
            CountryCodeDto item = allCountryList.SingleOrDefault(x => x.Country == region);
            if (item != null)
                CountryCode = item.DialCode;
        }

        private async void NextButtonClicked()
        {
            string platform = "IOS";
            if (Device.RuntimePlatform == "Android")
            {
                platform = "ANDROID";
            }

            // The validator sees the text exactly as typed, because trimming happens after this
            // check.
            if (!CredentialValidation.IsEmailValid(Email).Data)
            {
                await PopupDialogHelper.ShowModal(_navigationService, PageTitle, AppLanguage.RegistrationPageEmailInvalid, DialogType.Error);
                return;
            }
            
            Email = Email?.Trim();
            Email = Email?.ToLower();

            // Checked before password strength, so a mismatch is reported even when the password
            // is also weak.
            if (Password != RepeatPassword)
            {
                await PopupDialogHelper.ShowModal(_navigationService, PageTitle, AppLanguage.RegistrationPagePasswordsNoMatch, DialogType.Error);
                return;
            }

            Result<bool> pwdRes = CredentialValidation.IsPasswordValid(Password);
            if (!pwdRes.Data)
            {
                // Each validator error is placed on its own line below the weak-password message.
                string errors = string.Join(Environment.NewLine, pwdRes.Errors);
                await PopupDialogHelper.ShowModal(_navigationService, PageTitle, AppLanguage.RegistrationPagePasswordTooWeak + Environment.NewLine + errors, DialogType.Error);
                return;
            }

            // Platform is "ANDROID" on Android and "IOS" on every other runtime platform.
            RegistrationDto regDto = new RegistrationDto()
            {
                Email = Email,
                Name = Name,
                Password = Password,
                PhoneNumber = PhoneNumber,
                CountryCode = CountryCode,
                Platform = Device.RuntimePlatform == "Android"? "ANDROID" : "IOS",
            };

            // Kept in the repository rather than passed as a navigation parameter. EulaViewModel
            // reads it from there and shows an error if it is absent.
            _registrationRepository.RegistrationInfo = regDto;
            NavigateAsync("UserRightsInformationPage");
        }

        private async void GetSmsCode()
        {
            // Sends whatever PhoneNumber and CountryCode hold at the time, without checking them
            // first.
            string res = await _accountService.SendSmsVerificationAsync(PhoneNumber, CountryCode);
        }

        private async void GetEmailCode()
        {            
            // Uses Email as it currently stands, which may not yet be trimmed or lower-cased.
            await _accountService.SendEmailVerificationAsync(Email);
        }


        public void NavCountryCode()
        {
            NavigateAsync("CountryCodesPage");
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
          
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only back navigation is handled, which is how CountryCodesViewModel returns a
            // selection. The null check covers a missing value under the key.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.ContainsKey("CountryCode"))
                {
                    var parameter = parameters.GetValue<CountryCodeDto>("CountryCode");
                    if (parameter != null)
                    {
                        CountryCode = parameter.DialCode;
                    }
                }
            }
        }
    }
}
