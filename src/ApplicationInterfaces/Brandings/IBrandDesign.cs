/*
 * Declares the per-brand look the app reads: background, header, menu and avatar-name colors,
 * image sources for screens such as the pairing wizard, device views and BLE flows, a list of
 * Xamarin.Forms styles and a CSS style string. Every property is get-only, so callers only read
 * the values an implementation supplies.
 */
namespace ApplicationInterfaces.Brandings
{
    using System.Collections.Generic;

    using Xamarin.Forms;

    public interface IBrandDesign
    {
        Color BackgroundColor { get; }

        Color HeaderColor { get; }

        Color MenuBackgroundColor { get; }

        Color MenuButtonColor { get; }

        Color MenuTextColor { get; }

        /// <summary>
        /// Styles come back as a mutable List&lt;Style&gt;; nothing in this contract says whether
        /// each call builds a new list, so a caller that edits it cannot assume the change stays
        /// private.
        /// </summary>
        List<Style> GetStyles();

        ImageSource ScrollDownImageSource { get; }

        ImageSource GardenShedImageSource { get; }

        ImageSource SmallMowerImageSource { get; }

        ImageSource DefaultAvatarImageSource { get; }

        ImageSource PairingWizardStepOneImageSource { get; }

        ImageSource PairingWizardStepTwoImageSource { get; }

        ImageSource PairingWizardStepThreeImageSource { get; }

        ImageSource DeviceRoboticMowerImageSource { get; }

        ImageSource DeviceBatteryImageSource { get; }

        ImageSource ForgotPasswordImageSource { get; }

        ImageSource CloseButtonImageSource { get; }

        ImageSource PairingWizardBottomMowerImageSource { get; }

        ImageSource PairingSuccessBackgroundImageSource { get; }

        ImageSource BigMowerImageSource { get; }

        Color AvatarNameColor { get; }

        // BLE images
        ImageSource BlePairingPulseCirclImageSource { get; }

        ImageSource BlePairingPulseImageSource { get; }

        ImageSource BleDeviceItemIcon { get; }

        ImageSource BleDeviceItemFootIcon { get; }

        ImageSource BleTakePhoto { get; }

        ImageSource BleLawnMowers4035 { get; }

        /// <summary>
        /// Gives the brand's styling as one CSS string, apart from the Style objects of GetStyles,
        /// so a change to the brand's look may need both.
        /// </summary>
        string GetCssStyle();
    }
}
