/*
 * Backs a Xamarin.Forms page; construction just loads the content declared in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.Tellavio.Pairing
{
    public partial class ProtectYourDevicePage : ContentPage
    {
        public ProtectYourDevicePage()
        {
            InitializeComponent();
        }
    }
}
