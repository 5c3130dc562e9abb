/*
 * Accepts a PIN only when it is exactly four characters and all of them are digits: 0123 passes,
 * while 123, 12a4 and null fail.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Converters
{
    /// <summary>True when the text is a whole PIN code: four digits.</summary>
    public class IsPassCodeOkConverter : IValueConverter, IMarkupExtension
    {
        /// <summary>
        /// char.IsDigit accepts any Unicode decimal digit, not only 0 to 9.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is string pin && pin.Length == 4 && pin.All(char.IsDigit);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        public object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
