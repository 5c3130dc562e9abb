/*
 * Code-behind doing nothing but load its XAML, which is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.Ble.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BleTabGpsPage : Xamarin.Forms.ContentPage
    {
        public BleTabGpsPage()
        {
            InitializeComponent();
        }
    }
}
