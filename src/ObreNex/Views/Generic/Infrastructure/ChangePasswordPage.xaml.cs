/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.Generic.Infrastructure
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ChangePasswordPage : ContentPage
  {
    public ChangePasswordPage()
    {
      // Loads the XAML-declared controls, which must happen before any code touches them.
      InitializeComponent();
    }
  }
}
