/*
 * Code-behind whose only work is loading the page's XAML layout.
 */
using Xamarin.Forms;

namespace ObreNex.Views.Generic.Developer
{
    public partial class CommandPage : ContentPage
    {
        public CommandPage()
        {
            InitializeComponent();
        }
    }
}
