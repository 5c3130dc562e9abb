/*
 * Code-behind for a page whose only work is building the controls declared in its paired XAML when
 * it is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism.Mvvm;
using Prism.Unity;
using Prism.Services;
using Prism.Navigation;

using Acr.UserDialogs;

namespace ObreNex.Views.Generic.UserRegistration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationSuccessPage : ContentPage
    {
        public RegistrationSuccessPage()
        {
            // Builds the compiled XAML content here; without this call the page shows none of its
            // markup.
            InitializeComponent();
        }
    }
}
