/*
 * Code-behind for a XAML page compiled at build time, with no logic of its own.
 */
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.Tellavio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TellavioEnterPinCodePage
    {
        public TellavioEnterPinCodePage()
        {
            InitializeComponent();
        }
    }
}
