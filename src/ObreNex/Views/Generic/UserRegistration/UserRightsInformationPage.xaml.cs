/*
 * Page code-behind whose XAML the XamlCompilation attribute compiles at build time; the
 * constructor only builds that layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.UserRegistration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserRightsInformationPage : ContentPage
    {
        public UserRightsInformationPage()
        {
            InitializeComponent();
        }
    }
}
