/*
 * Page code-behind whose constructor only loads the layout declared in its XAML.
 */
using Xamarin.Forms;

namespace ObreNex.Views.Generic.Tellavio
{
    public partial class TellavioBatteryPage : ContentPage
    {
        public TellavioBatteryPage()
        {
            InitializeComponent();
        }
    }
}
