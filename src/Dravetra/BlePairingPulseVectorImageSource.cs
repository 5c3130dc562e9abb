/*
 * Supplies the pairing pulse and close button images; each getter creates a new ImageSource from a
 * fixed embedded resource name, which the compiler does not check.
 */
using Xamarin.Forms;

namespace Dravetra
{
    public partial class DravetraClass
    {
        public ImageSource BlePairingPulseImageSource
        {
            get
            {
                return ImageSource.FromResource("Dravetra.Images_BLE.pulse.png");
            }
        }

        public ImageSource CloseButtonImageSource
        {
            get
            {
                return ImageSource.FromResource("Dravetra.Images.close.png");
            }
        }
    }
}
