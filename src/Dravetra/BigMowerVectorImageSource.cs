/*
 * Supplies the big mower image, loading it from an embedded assembly resource on every read.
 */
using Xamarin.Forms;

namespace Dravetra
{
    public partial class DravetraClass
    {
        public ImageSource BigMowerImageSource
        {
            get
            {
                return ImageSource.FromResource("Dravetra.Images.BigMower.png");
            }
        }
    }
}
