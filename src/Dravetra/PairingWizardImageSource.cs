/*
 * Supplies the images for a three-step pairing wizard: one indicator per step, plus a bottom mower
 * image. Each getter returns a new ImageSource from a literal embedded resource name. Adding or
 * reordering steps therefore means adding matching image files and properties by hand.
 */
using Xamarin.Forms;

namespace Dravetra
{
    public partial class DravetraClass
    {
        public ImageSource PairingWizardStepOneImageSource
        {
            get
            {
                return ImageSource.FromResource("Dravetra.Images.step1of3.png");
            }
        }

        public ImageSource PairingWizardStepTwoImageSource
        {
            get
            {
                return ImageSource.FromResource("Dravetra.Images.step2of3.png");
            }
        }

        public ImageSource PairingWizardStepThreeImageSource
        {
            get
            {
                return ImageSource.FromResource("Dravetra.Images.step3of3.png");
            }
        }

        public ImageSource PairingWizardBottomMowerImageSource
        {
            get
            {
                return ImageSource.FromResource("Dravetra.Images.bottom_mower.png");
            }
        }
    }
}
