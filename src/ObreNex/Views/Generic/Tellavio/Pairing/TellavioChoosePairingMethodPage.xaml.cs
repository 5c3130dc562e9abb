/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.Tellavio.Pairing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TellavioChoosePairingMethodPage : ContentPage
    {
        public TellavioChoosePairingMethodPage()
        {
            // Loads the XAML-defined controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
