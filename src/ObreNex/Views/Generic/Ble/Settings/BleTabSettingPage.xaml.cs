/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.Ble.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BleTabSettingPage : Xamarin.Forms.ContentPage
    {
        public BleTabSettingPage()
        {
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
