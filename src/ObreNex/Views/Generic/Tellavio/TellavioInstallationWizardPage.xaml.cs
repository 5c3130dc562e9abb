/*
 * A Xamarin.Forms page whose content comes entirely from its compiled XAML markup.
 */
using ObreNex.MarkupExtensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.Tellavio
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TellavioInstallationWizardPage : ContentPage
	{
		public TellavioInstallationWizardPage()
		{
			// Builds the controls declared in XAML; without it the page stays empty.
			InitializeComponent();
		}
	}
}
