/*
 * Popup page built from compiled XAML that ignores the hardware back button.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDialogPage : PopupPage
    {
        public PopUpDialogPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the popup stays open.
            return true;
        }

    }
}
