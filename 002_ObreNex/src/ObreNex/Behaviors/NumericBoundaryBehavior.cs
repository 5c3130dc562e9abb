using System.Linq;
using Xamarin.Forms;
using System;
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
            var text = "00";
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                var isValid = args.NewTextValue.ToCharArray().All(x => Char.IsDigit(x));
                if (isValid)
                {
                    var value = int.Parse(args.NewTextValue);
                    if (value < Lower || value > Upper)
                        isValid = false;
                }
                text = isValid ? args.NewTextValue: args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
            ((Entry)sender).Text = text;
        }
    }
}
