/*
 * Page view model with no state or behaviour of its own: the constructor only passes the
 * navigation service to the base class, and both navigation callbacks are empty.
 */
using Prism.Navigation;
using Xamarin.Forms;

namespace ObreNex.ViewModels
{
    public class StatusListViewModel : ObreNex.ViewModels.Generic.BaseViewModel, INavigatedAware
    {
        public StatusListViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }
    }

}
