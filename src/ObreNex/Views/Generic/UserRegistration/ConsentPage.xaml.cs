/*
 * Code-behind for a Xamarin.Forms page whose compiled XAML builds its content when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.UserRegistration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsentPage : ContentPage
    {
        public ConsentPage()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
