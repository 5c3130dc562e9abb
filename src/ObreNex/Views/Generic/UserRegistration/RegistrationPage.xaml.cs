/*
 * Xamarin.Forms page whose layout comes entirely from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.UserRegistration
{
    /// <summary> Registrierungsseite </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : ContentPage
    {
        /// <summary> Konstruktor </summary>
        public RegistrationPage()
        {
            // Builds the XAML-declared controls, so it must run before any of them is used.
            InitializeComponent();
        }
    }
}
