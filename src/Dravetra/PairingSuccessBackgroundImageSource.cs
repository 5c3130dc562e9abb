/*
 * Supplies the pairing success background, loaded from an embedded resource each time the property
 * is read.
 */
using Xamarin.Forms;

namespace Dravetra
{
    public partial class DravetraClass
    {
        public ImageSource PairingSuccessBackgroundImageSource
        {
            get
            {
                return ImageSource.FromResource("Dravetra.Images.pairsuccess.png");
            }
        }
    }
}
