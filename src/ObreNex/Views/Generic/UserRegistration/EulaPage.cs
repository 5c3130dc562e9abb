/*
 * Code-behind for a compiled XAML page whose button handler animates the scroll view Sxroll until
 * the end of element Webz is visible.
 */
#pragma warning disable RG0001 // Prism - Mixing Registrations

using System;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace ObreNex.Views.Generic.UserRegistration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EulaPage : ContentPage
    {
        public EulaPage ()
        {
            // Builds the XAML tree and assigns Sxroll and Webz, which the click handler uses.
            InitializeComponent();
        }

        private async void Button_OnClicked(object sender, EventArgs e)
        {
            await Sxroll.ScrollToAsync(Webz, ScrollToPosition.End, true);
        }
    }
}
