/*
 * Xamarin.Forms page code-behind; the constructor only calls InitializeComponent to build the page
 * from its XAML markup.
 */
using ObreNex.ViewModels.Generic.Tellavio;
using Xamarin.Forms;

namespace ObreNex.Views.Generic.Tellavio
{
    public partial class TellavioPinCodePage : ContentPage
    {
        public TellavioPinCodePage()
        {
            InitializeComponent();
        }
    }
}
