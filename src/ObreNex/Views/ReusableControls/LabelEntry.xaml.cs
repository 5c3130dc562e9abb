/*
 * A composite control pairing a title label and an entry declared in its XAML. Title flows one way
 * into the label. Text stays in sync both ways: it is copied into the entry whenever it is set,
 * and copied back from the entry as the user types.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Views.ReusableControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelEntry : StackLayout
    {
        public static readonly BindableProperty TitleProperty =BindableProperty.Create("Title", typeof(string), typeof(LabelEntry));

        public static readonly BindableProperty TextProperty =BindableProperty.Create("Text", typeof(string),typeof(LabelEntry),null, BindingMode.TwoWay);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
        
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public LabelEntry()
        {
            InitializeComponent();

            // At this point Title and Text still hold their defaults; later assignments reach the
            // label and entry through OnPropertyChanged.
            title.Text = Title;
            entry.Text = Text;

            entry.TextChanged += OnTextChanged;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Writing Text here raises OnPropertyChanged, which assigns the same string back to
            // the entry.
            Text = e.NewTextValue;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == TitleProperty.PropertyName)
                title.Text = Title;
            else if (propertyName == TextProperty.PropertyName)
                entry.Text = Text;
        }
    }
    
    
}
