/*
 * Takes the map position out of a MapTapEventArgs, so a bound command receives the coordinates
 * directly; other values give null. Converting back throws, and ProvideValue returns this instance
 * for inline XAML use.
 */
using System;
using System.Globalization;
using ObreNex.Views.ReusableControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Converters
{
    /// <summary>Hands the tapped map position to the command.</summary>
    public class MapTapEventArgsConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as MapTapEventArgs)?.Position;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        public object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
