/*
 * A Xamarin.Forms content page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.Tellavio.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TellavioSecuritySettingsPage : ContentPage
    {
        public TellavioSecuritySettingsPage()
        {
            // This builds the page's XAML elements, so code touching named elements must come
            // after it.
            InitializeComponent();
        }
    }
}
