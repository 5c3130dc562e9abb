/*
 * Turns a battery card's connection state into a bool for bindings: true only for StatusConnected,
 * and false for every other value, including null.
 */
using System;
using System.Globalization;
using ObreNex.ViewDTO.BleDeviceItem;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Converters
{
    /// <summary>True when a battery card's connection state is connected.</summary>
    public class BleDeviceIsConnectedConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is BleDeviceItem.ConnStatus.StatusConnected;

        /// <summary>
        /// Only one-way bindings work, because converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        public object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
