/*
 * Xamarin.Forms page code-behind whose constructor only builds the controls declared in its paired
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.Infrastructure
{
	public partial class ForgotPasswordSuccessfulPage : ContentPage
    {
		public ForgotPasswordSuccessfulPage()
		{
			InitializeComponent();
		}
	}
}
