/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML.
 */
using Xamarin.Forms;

namespace ObreNex.Views
{
    public partial class ConnectedDevicesPage : ContentPage
    {
        public ConnectedDevicesPage()
        {
            // Builds the XAML layout; named elements are assigned only here.
            InitializeComponent();
        }
    }
}
