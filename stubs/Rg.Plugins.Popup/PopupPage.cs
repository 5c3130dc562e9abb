// Stand-in for Rg.Plugins.Popup: the popup page, shown on top of the page under it (Prism navigates to popup pages
// and back). The app also imports the services, contracts and extensions namespaces, of which it calls nothing.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public PopupPage()
        {
            IsPopup = true;
        }

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>
    /// Empty here; Rg.Plugins.Popup's declares the push and pop methods.
    /// </summary>
    public interface IPopupNavigation
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
    }
}
