/*
 * Shows a plain Message. Its only command goes back with no parameters.
 */
using Prism.Commands;
using Prism.Navigation;

namespace ObreNex.ViewModels.Popup
{
    public class PopupViewModel : Generic.BaseViewModel
    {
        public PopupViewModel(INavigationService navigationService) : base(navigationService)
        {
            NavigateBackCommand = new DelegateCommand(() => _navigationService.GoBackAsync());
        }

        /// <summary>
        /// Message raises no change notification, so set it before binding.
        /// </summary>
        public string Message { get; set; }
        public DelegateCommand NavigateBackCommand { get; }
    }
}
