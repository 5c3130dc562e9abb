/*
 * Maps a battery's status number to its localized status text. The two BleDeviceItem markers,
 * disconnected and locked, each have their own text, as do the codes 0 to 14. Any other integer is
 * shown as its digits.
 */
using System;
using System.Globalization;
using ApplicationModels.Translation;
using ObreNex.ViewDTO.BleDeviceItem;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreNex.Converters
{
    /// <summary>The battery card's status text: not connected, locked, or the battery status code of its 0x04 frame.</summary>
    public class BleDeviceStateConverter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not an int, null included, is read as BatteryStatusDisconnect, so a
            // card with no state shows Not connected. Case labels must differ, so the two
            // BleDeviceItem markers cannot share a value with each other or with 0 to 14.
            switch (value as int? ?? BleDeviceItem.BatteryStatusDisconnect)
            {
                case BleDeviceItem.BatteryStatusDisconnect: return AppLanguage.BleStatusNotConnected;
                case BleDeviceItem.BatteryStatusLocked: return AppLanguage.BleStatusLocked;
                case 0: return AppLanguage.BleNormal;
                case 1: return AppLanguage.BleChargingOverTemperature;
                case 2: return AppLanguage.BleChargingLowTemperature;
                case 3: return AppLanguage.BleDischargingOverTemperature;
                case 4: return AppLanguage.BleDischargingLowTemperature;
                case 5: return AppLanguage.BleMonomerOverpressure;
                case 6: return AppLanguage.BleMonomerUndervoltage;
                case 7: return AppLanguage.BleBatteryImbalance;
                case 8: return AppLanguage.BleIllegalDischarge;
                case 9: return AppLanguage.BleCommunicationFailure;
                case 10: return AppLanguage.BleChargingOverCurrent;
                case 11: return AppLanguage.BleDischargingOverCurrent;
                case 12: return AppLanguage.BleHighTemperature;
                case 13: return AppLanguage.BleLowTemperature;
                case 14: return AppLanguage.BleFrontEndFailure;
                // Only integers reach this branch, so an unlisted code such as 15 is shown as the
                // text 15.
                default: return value?.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

        public object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
