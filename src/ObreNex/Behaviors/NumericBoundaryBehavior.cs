/*
 * Restricts an Entry to whole numbers from Lower to Upper by rewriting its text on every change.
 * Blank input becomes the lower bound, and a rejected edit loses its last character.
 */
using System.Linq;
using Xamarin.Forms;
using System;
using System.Globalization;
namespace ObreNex.Behaviors
{
    public class NumericBoundaryBehavior : Behavior<Entry>
    {
        public int Lower { get; set; }
        public int Upper { get; set; }
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }
        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }
        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            // Fallback for blank input is the lower bound clamped at zero and padded to two
            // digits, so Lower 5 gives "05" and Lower -3 gives "00".
            var text = Math.Max(Lower, 0).ToString("00");
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                var isValid = args.NewTextValue.ToCharArray().All(x => Char.IsDigit(x));
                if (isValid)
                {
                    // NumberStyles.None rejects signs and spaces, and digit strings too large for
                    // int fail TryParse, so they count as invalid.
                    if (!int.TryParse(args.NewTextValue, NumberStyles.None, CultureInfo.InvariantCulture, out var value) || value < Lower || value > Upper)
                        isValid = false;
                }
                // Only the final character is dropped, so with Upper 59, typing "597" leaves "59".
                text = isValid ? args.NewTextValue: args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
            ((Entry)sender).Text = text;
        }
    }
}
