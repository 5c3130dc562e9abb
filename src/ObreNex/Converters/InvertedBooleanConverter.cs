/*
 * Negates a bool in both directions, so it also works in two-way bindings. A null or non-bool
 * value counts as false and becomes true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Converters
{
    public class InvertedBooleanConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
