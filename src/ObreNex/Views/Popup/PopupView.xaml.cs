/*
 * Builds a centered popup page in code, binding its label and button to an auto-wired view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Prism.Mvvm;

namespace ObreNex.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class PopupView : PopupPage
    {
        public PopupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bindings resolve only once the locator assigns that view model.
        /// </summary>
        void InitializeComponent()
        {
            this.SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            this.Padding = new Thickness(100);

            var label = new Label();
            label.SetBinding(Label.TextProperty, new Binding("Message"));

            var backButton = new Button() { Text = "Navigate Back" };
            backButton.SetBinding(Button.CommandProperty, new Binding("NavigateBackCommand"));

            this.Content = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                MinimumWidthRequest = 300,
                MinimumHeightRequest = 300,
                BackgroundColor = Color.White,
                Children = {
                    label,
                    backButton,
                }
            };
        }
    }
}
