/*
 * Defines a compiled-XAML content view that exposes one bindable flag, IsRegistrationPage, which
 * defaults to false.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.ReusableControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountInformation : ContentView
    {
        /// <summary>
        /// Bindings made without an explicit mode use OneWay, so the source value flows into the
        /// view but changes are never written back.
        /// </summary>
        public static readonly BindableProperty IsRegistrationPageProperty = BindableProperty.Create("IsRegistrationPage", typeof(bool), typeof(AccountInformation), default(bool), BindingMode.OneWay);
        public AccountInformation ()
        {
            InitializeComponent ();
        }

        /// <summary>
        /// The getter and setter go through the bindable property store, so values set by bindings
        /// or XAML appear here.
        /// </summary>
        public bool IsRegistrationPage
        {
            get { return (bool)GetValue(IsRegistrationPageProperty); }
            set { SetValue(IsRegistrationPageProperty, value); }
        }
    }
}
