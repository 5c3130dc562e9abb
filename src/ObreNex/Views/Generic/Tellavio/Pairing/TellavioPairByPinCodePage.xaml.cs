/*
 * Xamarin.Forms page whose code only builds the layout declared in its compiled XAML markup.
 */
using System.Reactive.Linq;

using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.Tellavio.Pairing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TellavioPairByPinCodePage : ContentPage
    {
        public TellavioPairByPinCodePage()
        {
            // Creates the XAML-declared elements, so named ones are null until this call.
            InitializeComponent();
        }
    }
}
