/*
 * A Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.Ble.Settings
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BleTabToolPage : ContentPage
	{
		
		public BleTabToolPage ()
		{
			// Loads the XAML-declared controls; the page stays empty without this call.
			InitializeComponent ();
		}
	}
}
