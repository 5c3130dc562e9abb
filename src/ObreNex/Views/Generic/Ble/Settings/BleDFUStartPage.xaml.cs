/*
 * Code-behind for a XAML page whose constructor only builds the page from its compiled markup.
 */
using ObreNex.ViewModels.Generic.Ble.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.Ble.Settings
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BleDFUStartPage : ContentPage
    {
        public BleDFUStartPage ()
		{
			// Controls named in the XAML stay null until this call runs.
			InitializeComponent ();
		}
	}
}
