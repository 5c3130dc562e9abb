/*
 * Xamarin.Forms page code-behind; its constructor only loads the layout declared in the paired
 * XAML file.
 */
using Xamarin.Forms;

namespace ObreNex.Views.Generic.Infrastructure
{
    public partial class ForgotPasswordPage : ContentPage
    {
        public ForgotPasswordPage()
        {
            InitializeComponent();
        }
    }
}
