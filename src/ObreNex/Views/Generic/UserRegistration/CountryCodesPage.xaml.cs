/*
 * A Xamarin.Forms page whose constructor only loads its XAML-declared content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.UserRegistration
{
    public partial class CountryCodesPage : ContentPage
    {
        public CountryCodesPage()
        {
            // Builds the controls declared in XAML; without it the page stays empty.
            InitializeComponent();
        }
    }
}
