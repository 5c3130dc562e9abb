/*
 * A WebView that runs JavaScript pushed in through a binding. Each new EvalCommandText value is
 * passed straight to Eval, and the constructor fixes the layout options and requests a 640 by 640
 * size.
 */
using Xamarin.Forms;

namespace ObreNex.Views.ReusableControls
{
    public class ExtendedWebView : WebView
    {

        public static BindableProperty EvalCommandTextProperty =
            BindableProperty.Create(
                propertyName: "EvalCommandText",
                returnType: typeof(string),
                declaringType: typeof(ExtendedWebView),
                defaultValue: default(string),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    // Assigning the same text again does not run the script again, because
                    // propertyChanged fires only when the value differs from the current one.
                    var control = bindable as ExtendedWebView;
                    var commandText = newValue as string;
                    control.Eval(commandText);
                });

        public string EvalCommandText
        {
            get { return (string)GetValue(EvalCommandTextProperty); }
            set { SetValue(EvalCommandTextProperty, value); }
        }
       
        
      public ExtendedWebView()
      {
          this.HorizontalOptions = LayoutOptions.Fill;
          this.VerticalOptions = LayoutOptions.StartAndExpand;
          this.WidthRequest = 640;
          this.HeightRequest = 640;
        }
    }
}
