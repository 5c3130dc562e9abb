/*
 * An Entry with an extra bindable LetterSpacing value, a float that defaults to 0 and binds
 * two-way by default.
 */
using Xamarin.Forms;

namespace ObreNex.Views.ReusableControls
{
    public class PincodeEntry : Entry
    {
        public static readonly BindableProperty LetterSpacingProperty =
            BindableProperty.Create(nameof (LetterSpacing), typeof(float), 
                typeof(PincodeEntry), 0.0f, BindingMode.TwoWay);

        public float LetterSpacing
        {
            get => (float)GetValue(LetterSpacingProperty);
            set => SetValue(LetterSpacingProperty, value);
        }
    }
}
