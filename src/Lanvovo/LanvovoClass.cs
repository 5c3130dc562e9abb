/*
 * Supplies one brand's look to the app through IBrandDesign: fixed colors, images loaded from
 * embedded resources, a list of Xamarin.Forms styles and a short CSS string. The properties are
 * expression-bodied, so each read builds a new Color or ImageSource instead of returning a cached
 * one. GetStyles reads BackgroundColor and HeaderColor, so the accent headings, button borders and
 * inverted-button text follow those two values. Each style sets Class, which makes it a style
 * class: a view gets it through a matching StyleClass entry, not automatically by type.
 * GetCssStyle does not read any property, so its colors have to be kept in step by hand.
 */
using ApplicationInterfaces.Brandings;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Lanvovo
{
    /// <summary>
    /// Holds no instance state apart from ForgotPasswordImageSource, so one instance can be shared
    /// by every page that asks for brand values.
    /// </summary>
    public class LanvovoClass : IBrandDesign
    {
        /// <summary>
        /// Color.FromHex takes the RGB hex digits without a leading '#'. BackgroundColor and
        /// HeaderColor are separate literals, so changing one does not change the other. The same
        /// red is also written into the string in GetCssStyle.
        /// </summary>
        public Color BackgroundColor => Color.FromHex("CE0E2D");
        public Color HeaderColor => Color.FromHex("CE0E2D");
        public Color MenuBackgroundColor => Color.Black;
        /// <summary>
        /// Matches the RGB of customGrey in GetStyles, which is written there as ARGB with an
        /// opaque alpha of FF. Update both together.
        /// </summary>
        public Color MenuButtonColor => Color.FromHex("DADADA");

        public Color MenuTextColor => Color.Black;
        public Color AvatarNameColor => Color.White;

        /// <summary>
        /// Each name must equal the logical name of an embedded resource, which is the assembly's
        /// default namespace followed by the folder path, all joined by dots. A mistyped name still
        /// compiles and only fails when the image is loaded.
        /// </summary>
        public ImageSource ScrollDownImageSource => ImageSource.FromResource("Lanvovo.Images.scrolldown.png");
        public ImageSource GardenShedImageSource => ImageSource.FromResource("Lanvovo.Images.garden_shed.png");
        public ImageSource SmallMowerImageSource => ImageSource.FromResource("Lanvovo.Images.small_mower.png");
        public ImageSource DefaultAvatarImageSource => ImageSource.FromResource("Lanvovo.Images.avatardefault.png");

        public ImageSource PairingWizardStepOneImageSource => ImageSource.FromResource("Lanvovo.Images.step1of3.png");
        public ImageSource PairingWizardStepTwoImageSource => ImageSource.FromResource("Lanvovo.Images.step2of3.png");
        public ImageSource PairingWizardStepThreeImageSource => ImageSource.FromResource("Lanvovo.Images.step3of3.png");
        public ImageSource DeviceRoboticMowerImageSource => ImageSource.FromResource("Lanvovo.Images.mower_choice.png");
        /// <summary>
        /// Lives in the Ble subfolder, so the Ble segment is part of the resource name.
        /// </summary>
        public ImageSource DeviceBatteryImageSource => ImageSource.FromResource("Lanvovo.Images.Ble.scan_battery.png");
        /// <summary>
        /// Getter-only auto-property with no initializer and no constructor that sets it, so it
        /// always returns null and callers get no image from it.
        /// </summary>
        public ImageSource ForgotPasswordImageSource { get; }


        public ImageSource CloseButtonImageSource => ImageSource.FromResource("Lanvovo.Images.close.png");
        public ImageSource PairingWizardBottomMowerImageSource => ImageSource.FromResource("Lanvovo.Images.bottom_mower.png");
        public ImageSource PairingSuccessBackgroundImageSource => ImageSource.FromResource("Lanvovo.Images.pairsuccess.png");
        public ImageSource BigMowerImageSource => ImageSource.FromResource("Lanvovo.Images.BigMower.png");
        public ImageSource BlePairingPulseImageSource => ImageSource.FromResource("Lanvovo.Images.Ble.pulse.png");
        /// <summary>
        /// BleDeviceItemIcon and BleDeviceItemFootIcon point to the same resource, so both show the
        /// same picture.
        /// </summary>
        public ImageSource BleDeviceItemIcon => ImageSource.FromResource("Lanvovo.Images.Ble.lanvovo_item.png");
        public ImageSource BleDeviceItemFootIcon => ImageSource.FromResource("Lanvovo.Images.Ble.lanvovo_item.png");
        public ImageSource BlePairingPulseCirclImageSource => ImageSource.FromResource("Lanvovo.Images.Ble.pulse_circl.png");
        public ImageSource BleTakePhoto => ImageSource.FromResource("Lanvovo.Images.Ble.lanvovo_camera.png");
        public ImageSource BleLawnMowers4035 => ImageSource.FromResource("Lanvovo.Images.Ble.lanvovo_40lm35.png");

        /// <summary>
        /// Builds a new list of new Style objects on every call, so repeated calls never share
        /// instances. The list holds four Label styles, then five Button styles, then two Entry
        /// styles.
        /// </summary>
        public List<Style> GetStyles()
        {
            // Eight hex digits are read as ARGB, so the leading FF makes this grey fully opaque.
            var customGrey = Color.FromHex("FFDADADA");
            // 32 is the radius on every platform except iOS. For example, when
            // Device.RuntimePlatform equals Device.iOS, the check below replaces it with 22, and
            // every button style that reads buttonCornerRadius gets 22.
            var buttonCornerRadius = 32;
            if (Device.RuntimePlatform == Device.iOS)
                buttonCornerRadius = 22;

            // The default value and the iOS branch give the same family, so all platforms
            // currently get it. To give iOS a different font, change only the value inside the
            // branch.
            string defaultFont = "Helvetica Neue";
            if (Device.RuntimePlatform == Device.iOS)
                defaultFont = "Helvetica Neue";

            // Used by the heading label styles. Like defaultFont, it has the same value on iOS and
            // on other platforms.
            string headerFont = "Helvetica Neue";
            if (Device.RuntimePlatform == Device.iOS)
                headerFont = "Helvetica Neue";
            // The class names are NormalText, HeadingText, HeadingTextAccent,
            // HeadingTextSetAccent, AccentButton, AccentButtonSuccess, GhostButton,
            // InvertedButton, LinkButton, EntryDefault and DefaultEntry. A view must name one of
            // these exactly in StyleClass to pick it up. EntryDefault and DefaultEntry share the
            // same Entry setters, except that EntryDefault also has a corner-radius setter.
            return new List<Style>
            {

                new Style(typeof(Label))
                {
                    // These Label setters use Button.FontSizeProperty and
                    // Button.FontFamilyProperty. In Xamarin.Forms, Label and Button both expose
                    // the same shared font bindable properties, so the values reach labels.
                    Setters =
                    {
                        new Setter {Property = Button.FontSizeProperty, Value = 14},
                          new Setter {Property = Button.FontFamilyProperty, Value = defaultFont},

                    },
                    Class = "NormalText"
                },

                new Style(typeof(Label))
                {
                    Setters =
                    {

                        new Setter {Property = Button.FontSizeProperty, Value = 16},
                        new Setter {Property = Button.FontFamilyProperty, Value = headerFont},
                    },
                    Class = "HeadingText"
                },
                new Style(typeof(Label))
                {
                    Setters =
                    {

                        new Setter {Property = Button.FontSizeProperty, Value = 16},
                        new Setter {Property = Button.FontFamilyProperty, Value = headerFont},
                        new Setter {Property =Label.TextColorProperty, Value = HeaderColor}
                    },
                    Class = "HeadingTextAccent"
                },

                 new Style(typeof(Label))
                {
                    Setters =
                    {

                        new Setter {Property = Button.FontSizeProperty, Value = 16},
                        new Setter {Property = Button.FontFamilyProperty, Value = headerFont},
                       new Setter {Property = Label.FontAttributesProperty, Value = FontAttributes.Bold},
                       new Setter {Property =Label.TextColorProperty, Value = HeaderColor}
                    },
                    Class = "HeadingTextSetAccent"
                },


                new Style(typeof(Button))
                {
                    Setters =
                    {
                        new Setter {Property = Button.BackgroundColorProperty, Value = customGrey},
                        new Setter {Property = Button.FontSizeProperty, Value = 14},
                        new Setter {Property = Button.TextColorProperty, Value = Color.Black},
                        new Setter {Property = Button.FontAttributesProperty, Value = FontAttributes.Bold},
                        new Setter {Property = Button.BorderWidthProperty, Value = 2},
                        new Setter {Property = Button.BorderColorProperty, Value = BackgroundColor},
                        new Setter {Property = Button.CornerRadiusProperty, Value = buttonCornerRadius},
                        new Setter {Property = Button.FontFamilyProperty, Value = defaultFont}
                    },

                    Triggers =
                    {
                        new Trigger (typeof(Button)) {
                                // When IsEnabled becomes false, this trigger's setters override
                                // the base ones: the background turns white, and the text and
                                // border turn customGrey. When the button is enabled again, the
                                // trigger's values are withdrawn and the base setters apply once
                                // more. AccentButtonSuccess repeats these base setters but has no
                                // trigger, so a disabled button in that class looks the same as an
                                // enabled one.
                                Property = VisualElement.IsEnabledProperty,
                                Value = false,
                                               Setters =
                    {
                        new Setter {Property = Button.BackgroundColorProperty, Value = Color.White},
                        new Setter {Property = Button.FontSizeProperty, Value = 14},
                        new Setter {Property = Button.FontAttributesProperty, Value = FontAttributes.Bold},
                        new Setter {Property = Button.TextColorProperty, Value = customGrey},
                        new Setter {Property = Button.BorderWidthProperty, Value = 2},
                        new Setter {Property = Button.BorderColorProperty, Value = customGrey},
                        new Setter {Property = Button.CornerRadiusProperty, Value = buttonCornerRadius},
                        new Setter {Property = Button.FontFamilyProperty, Value = defaultFont}
                    }

                        }
                    },
                    Class = "AccentButton"

                },

                new Style(typeof(Button))
                {
                    Setters =
                    {
                        new Setter {Property = Button.BackgroundColorProperty, Value = customGrey},
                        new Setter {Property = Button.FontSizeProperty, Value = 14},
                        new Setter {Property = Button.TextColorProperty, Value = Color.Black},
                        new Setter {Property = Button.FontAttributesProperty, Value = FontAttributes.Bold},
                        new Setter {Property = Button.BorderWidthProperty, Value = 2},
                        new Setter {Property = Button.BorderColorProperty, Value = BackgroundColor},
                        new Setter {Property = Button.CornerRadiusProperty, Value = buttonCornerRadius},
                        new Setter {Property = Button.FontFamilyProperty, Value = defaultFont}
                    },

                    Class = "AccentButtonSuccess"

                },

                new Style(typeof(Button))
                {
                    Setters =
                    {
                        new Setter {Property = Button.BackgroundColorProperty, Value = Color.Transparent},
                        new Setter {Property = Button.FontSizeProperty, Value = 14},
                        new Setter {Property = Button.FontAttributesProperty, Value = FontAttributes.Bold},
                        new Setter {Property = Button.TextColorProperty, Value = Color.White},
                        new Setter {Property = Button.BorderWidthProperty, Value = 2},
                        new Setter {Property = Button.BorderColorProperty, Value = Color.White},
                        new Setter {Property = Button.CornerRadiusProperty, Value = buttonCornerRadius},
                        new Setter {Property = Button.FontFamilyProperty, Value = defaultFont}
                    },

                    Class = "GhostButton"

                },

                new Style(typeof(Button))
                {
                    Setters =
                    {
                        new Setter {Property = Button.BackgroundColorProperty, Value = Color.White},
                        new Setter {Property = Button.FontSizeProperty, Value = 14},
                        new Setter {Property = Button.TextColorProperty, Value = BackgroundColor},
                        new Setter {Property = Button.FontAttributesProperty, Value = FontAttributes.Bold},
                        new Setter {Property = Button.CornerRadiusProperty, Value = buttonCornerRadius},
                        new Setter {Property = Button.FontFamilyProperty, Value = defaultFont}
                    },

                    Class = "InvertedButton"

                },

                new Style(typeof(Button))
                {
                    Setters =
                    {
                        new Setter {Property = Button.BackgroundColorProperty, Value = Color.Transparent},
                        new Setter {Property = Button.FontSizeProperty, Value = 14},
                        new Setter {Property = Button.TextColorProperty, Value = Color.White},
                        new Setter {Property = Button.BorderColorProperty, Value = Color.Transparent},
                        new Setter {Property = Button.FontFamilyProperty, Value = defaultFont},
                        new Setter {Property = Button.FontAttributesProperty, Value = FontAttributes.Bold}
                    },

                    Class = "LinkButton"

                },
                new Style(typeof(Entry))
                {
                    Setters =
                    {
                        new Setter {Property = Entry.BackgroundColorProperty, Value = Color.Transparent},
                        new Setter {Property = Entry.FontSizeProperty, Value = 14},
                           new Setter {Property = Entry.FontAttributesProperty, Value = FontAttributes.Bold},
                        new Setter {Property = Entry.TextColorProperty, Value = Color.Black},
                        new Setter {Property = Button.CornerRadiusProperty, Value = buttonCornerRadius},
                        new Setter {Property = Entry.FontFamilyProperty, Value = defaultFont}
                    },

                    Class = "EntryDefault"

                },

                new Style(typeof(Entry))
                {
                    Setters =
                    {
                        new Setter {Property = Entry.BackgroundColorProperty, Value = Color.Transparent},
                        new Setter {Property = Entry.FontSizeProperty, Value = 14},
                           new Setter {Property = Entry.FontAttributesProperty, Value = FontAttributes.Bold},
                        new Setter {Property = Entry.TextColorProperty, Value = Color.Black},
                        new Setter {Property = Entry.FontFamilyProperty, Value = defaultFont}
                    },

                    Class = "DefaultEntry"

                },

            };
        }

        /// <summary>
        /// Returns fixed CSS, probably for HTML content shown inside the app. It does not use
        /// BackgroundColor, so the h1 red must be edited here whenever the brand color changes.
        /// </summary>
        public string GetCssStyle()
        {
            // The string sets a white page background, 14px h1 headings in the brand red, and dark
            // grey paragraph text. Rules are applied to elements by these tag names only.
            return " body {background-color: white;} h1{color: #CE0E2D; font-size:14px;}p{color: #222;} ";
        }
    }
}
