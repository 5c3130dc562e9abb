/*
 * Supplies the robotic mower and battery choice images, each built anew on every read from an
 * embedded resource whose manifest name must match the string exactly.
 */
using Xamarin.Forms;

namespace Dravetra
{
    public partial class DravetraClass
    {
        public ImageSource DeviceRoboticMowerImageSource
        {
            get
            {
                return ImageSource.FromResource("Dravetra.Images.mower_choice.png");
            }
        }

        public ImageSource DeviceBatteryImageSource
        {
            get
            {
                return ImageSource.FromResource("Dravetra.Images.battery_choice.png");
            }
        }

    }
}
