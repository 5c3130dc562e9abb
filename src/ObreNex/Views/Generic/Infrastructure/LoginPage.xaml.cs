/*
 * Code-behind for the login page; its constructor only loads the XAML-defined layout.
 */
using Prism.Navigation;
using Prism.Services;

namespace ObreNex.Views.Generic.Infrastructure
{
    public partial class LoginPage
    {
        public LoginPage()
        {
            InitializeComponent();
        }
    }
}
