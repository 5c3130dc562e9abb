/*
 * Drives the account page. On arrival it loads the user's profile and the country list, fills the
 * form, and preselects the saved country, province and city; Save sends the edited form back. The
 * place pickers form a chain: choosing a country loads its provinces and picks one, which in turn
 * loads its cities and picks one. The loaded UserDto is kept so that each step of that chain can
 * preselect the saved entry, and it is replaced after a successful save.
 */
using System.Collections.ObjectModel;
using System.Linq;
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

namespace ObreNex.ViewModels
{
    /// <summary>The user's profile (AccountPage with its AccountInformation): loaded from and saved to the cloud.</summary>
    public class AccountPageViewModel : Generic.BaseViewModel, INavigatedAware
    {
        private readonly IUserService _userService;
        private readonly IGeographyService _geographyService;
        private readonly IUserRepository _userRepository;
        /// <summary>
        /// The profile last loaded or saved. LoadProvinces and LoadCities read its State and City
        /// codes to preselect entries, and while it is null nothing is preselected.
        /// </summary>
        private UserDto _user;
        private string _email, _name, _countryCode, _phoneNumber, _street, _street2, _zipCode;
        private ObservableCollection<Country> _countries;
        private ObservableCollection<Province> _provinces;
        private ObservableCollection<City> _cities;
        private Country _country;
        private Province _province;
        private City _city;

        public AccountPageViewModel(INavigationService navigationService, IUserService userService, IGeographyService geographyService, IUserRepository userRepository) : base(navigationService)
        {
            _userService = userService;
            _geographyService = geographyService;
            _userRepository = userRepository;
            PageTitle = AppLanguage.MenuAccount;
            SaveCommand = new DelegateCommand(Save);
            ChangePasswordCommand = new DelegateCommand(() => NavigateAsync("ChangePasswordPage"));
            NavigateToCountryCodeCommand = new DelegateCommand(() => NavigateAsync("CountryCodesPage"));
        }

        public DelegateCommand SaveCommand { get; }
        public DelegateCommand ChangePasswordCommand { get; }
        public DelegateCommand NavigateToCountryCodeCommand { get; }
        public string Email { get => _email; set => SetProperty(ref _email, value); }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public string CountryCode { get => _countryCode; set => SetProperty(ref _countryCode, value); }
        public string PhoneNumber { get => _phoneNumber; set => SetProperty(ref _phoneNumber, value); }
        public string Street { get => _street; set => SetProperty(ref _street, value); }
        public string Street2 { get => _street2; set => SetProperty(ref _street2, value); }
        public string ZipCode { get => _zipCode; set => SetProperty(ref _zipCode, value); }
        public ObservableCollection<Country> Countries { get => _countries; set => SetProperty(ref _countries, value); }
        public ObservableCollection<Province> Provinces { get => _provinces; set => SetProperty(ref _provinces, value); }
        public ObservableCollection<City> Cities { get => _cities; set => SetProperty(ref _cities, value); }

        public Country Country
        {
            get => _country;
            // SetProperty returns true only when the value changes, so picking the same country
            // again does not reload the provinces.
            set { if (SetProperty(ref _country, value)) LoadProvinces(); }
        }

        public Province Province
        {
            get => _province;
            // Works like Country: a changed province reloads the city list, and a null province
            // empties it.
            set { if (SetProperty(ref _province, value)) LoadCities(); }
        }

        public City City { get => _city; set => SetProperty(ref _city, value); }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // A CountryCodeDto in the parameters only updates the dial code and returns, so the
            // other fields keep their unsaved edits instead of being reloaded.
            if (parameters.TryGetValue("CountryCode", out CountryCodeDto countryCode))
            {
                CountryCode = countryCode.DialCode;
                return;
            }
            // Closing a dialog navigates back with isCanceled, so returning from one of this
            // page's popups also skips the reload.
            if (parameters.ContainsKey("isCanceled")) return;
            var res = await _userService.GetUserInfo(_userRepository.Uid);
            if (res.Type != ResultType.Success)
            {
                // On failure, the first error text is shown, or null if there is none, and the
                // form stays as it was.
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.Error, res.Errors.FirstOrDefault(), DialogType.Error);
                return;
            }
            // _user must be set before Country below, because setting Country starts the province
            // load that preselects from _user.State.
            _user = res.Data;
            Email = _user.Email;
            Name = _user.Name;
            CountryCode = _user.PhoneZone;
            PhoneNumber = _user.PhoneNumber;
            Street = _user.Street;
            Street2 = _user.Street2;
            ZipCode = _user.Zip;
            var countries = await _geographyService.GetCountriesAsync();
            // When the result carries no countries, the list is empty and Country becomes null.
            Countries = new ObservableCollection<Country>(countries.Data?.Countries ?? Enumerable.Empty<Country>());
            Country = Countries.FirstOrDefault(x => x.CountryCode == _user.Country);
        }

        private async void LoadProvinces()
        {
            // With no country, no request is made and the province list becomes empty. Province is
            // then set to null, which also clears the cities if a province had been selected.
            var res = Country == null ? null : await _geographyService.GetProvincesAsync(Country.CountryCode);
            Provinces = new ObservableCollection<Province>(res?.Data?.Provinces ?? Enumerable.Empty<Province>());
            // Preselects the saved province. If another country is chosen, no province matches and
            // none is selected.
            Province = Provinces.FirstOrDefault(x => x.ProvinceCode == _user?.State);
        }

        private async void LoadCities()
        {
            var res = Province == null ? null : await _geographyService.GetCitiesAsync(Province.ProvinceCode);
            Cities = new ObservableCollection<City>(res?.Data?.Cities ?? Enumerable.Empty<City>());
            City = Cities.FirstOrDefault(x => x.CityCode == _user?.City);
        }

        private async void Save()
        {
            // The update is built from the form. The place codes come from the selected country,
            // province and city, and each is null where nothing is selected.
            var user = new UserDto
            {
                UserId = _userRepository.Uid,
                Name = Name,
                PhoneZone = CountryCode,
                PhoneNumber = PhoneNumber,
                Street = Street,
                Street2 = Street2,
                Zip = ZipCode,
                Country = Country?.CountryCode,
                State = Province?.ProvinceCode,
                City = City?.CityCode
            };
            var res = await _userService.SetUserInfoAsync(user);
            // On success, the stored display name and _user are updated, so later place loads
            // preselect the values just saved.
            if (res.Data)
            {
                _userRepository.Name = Name;
                _user = user;
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.AccountPageHeaderTile, AppLanguage.AccountInfoSaved, DialogType.Information);
            }
            else
            {
                await PopupDialogHelper.ShowModal(_navigationService, AppLanguage.AccountPageHeaderTile, AppLanguage.AccountInfoSaveError, DialogType.Error);
            }
        }
    }
}
