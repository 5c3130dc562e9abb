/*
 * Lets the user pick a dialling country code from a searchable list and returns the choice to the
 * previous page. The full list is loaded once on the main thread into allCountryList. Each
 * SearchText change rebuilds CountryCodeList from the entries whose country name contains the
 * text, ignoring case. Selecting an entry goes back with it under the "CountryCode" key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ObreNex.Helpers;
using ObreNex.ViewModels.ViewDTO;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;
using ApplicationInterfaces.Repositories;
using Prism;
namespace ObreNex.ViewModels.Generic.UserRegistration
{
    public class CountryCodesViewModel : BaseViewModel, INavigatingAware
    {
        private string _searchText;
        public string SearchText {
            get { return _searchText; }
            set {
                SetProperty(ref _searchText, value);
                // Filters the full list rather than the current results, so deleting characters
                // widens the results again. A new collection is assigned so the view rebinds.
                CountryCodeList = new ObservableCollection<CountryCodeDto>(allCountryList.FindAll(m => m.Country.ToLower().Contains(value.ToLower())));
            }
        }


        private ObservableCollection<CountryCodeDto> _countryCodeList;
        /// <summary>
        /// Filled by GetCountryCodeData, which runs on the main thread after construction. Search
        /// filtering reads from this list.
        /// </summary>
        private List<CountryCodeDto> allCountryList;
        public CountryCodesViewModel(INavigationService navigationService) : base(navigationService)
        {
            SelectedCountryCodeCommand = new DelegateCommand<CountryCodeDto>(Selected);
            Device.BeginInvokeOnMainThread(GetCountryCodeData);
        }

        private void Selected(CountryCodeDto countryCode)
        {
            // UserRegistrationViewModel reads the selection back under the same key when
            // navigation returns to it.
            NavigationParameters parameter = new NavigationParameters("CountryCode");
            parameter.Add("CountryCode", countryCode);
            _navigationService.GoBackAsync(parameter);
        }

        public DelegateCommand<CountryCodeDto> SelectedCountryCodeCommand { get; set; }
        public ObservableCollection<CountryCodeDto> CountryCodeList
        {
            get { return _countryCodeList; }
            set { SetProperty(ref _countryCodeList, value); }
        }
        private void GetCountryCodeData()
        {
            allCountryList = CountryCodesHelper.GetCountryCodeData();
            CountryCodeList = new ObservableCollection<CountryCodeDto>(allCountryList);
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
           
        }
    }
} 
