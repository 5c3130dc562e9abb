/*
 * Code-behind for a Xamarin.Forms content page whose layout is compiled from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationSummaryPage : ContentPage
    {
        public RegistrationSummaryPage()
        {
            // Builds the controls declared in the XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
