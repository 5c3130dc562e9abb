/*
 * Xamarin.Forms page code-behind whose constructor only builds the page from the layout declared
 * in its XAML file.
 */
using ObreNex.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;

namespace ObreNex.Views.Generic.Tellavio
{
    public partial class TellavioMowingCyclePage : ContentPage
    {
        public TellavioMowingCyclePage()
        {
            InitializeComponent();
        }
    }
}
