/*
 * Picks the text of the battery card's left button from its connection state: only StatusConnected
 * gives the Identify text, and any other value, null included, gives the Connect text.
 */
using System;
using System.Globalization;
using ApplicationModels.Translation;
using ObreNex.ViewDTO.BleDeviceItem;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Converters
{
    /// <summary>The battery card's left button: Identify while connected, else Connect.</summary>
    public class BleDeviceEnumConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is BleDeviceItem.ConnStatus.StatusConnected ? AppLanguage.BleIdentify : AppLanguage.BleConnectBattery;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        /// <summary>
        /// Returning itself lets XAML use the converter inline as a markup extension, without
        /// declaring it as a resource.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
