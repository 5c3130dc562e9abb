/*
 * A popup page, built from compiled XAML, that stays open when the back button is pressed.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Popup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PinCodePopupPage : PopupPage
	{
		public PinCodePopupPage()
		{
			InitializeComponent();
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true marks the back press as handled, so the default back action doesn't
			// close this popup.
			return true;
		}
	}
}
