/*
 * Supplies four images: scroll-down, garden shed, small mower and the default avatar. Each getter
 * calls ImageSource.FromResource with a literal manifest resource name and creates a new source on
 * every read. The names are plain strings, so a renamed or moved image file is not caught at
 * compile time.
 */
using Xamarin.Forms;

namespace Dravetra
{
    public partial class DravetraClass
    {
        public ImageSource ScrollDownImageSource
        {
            get
            {
                return ImageSource.FromResource("Dravetra.Images.scrolldown.png");
            }
        }

        public ImageSource GardenShedImageSource
        {
            get
            {
                return ImageSource.FromResource("Dravetra.Images.garden_shed.png");
            }
        }

        public ImageSource SmallMowerImageSource
        {
            get
            {
                return ImageSource.FromResource("Dravetra.Images.small_mower.png");
            }
        }

        public ImageSource DefaultAvatarImageSource
        {
            get
            {
                return ImageSource.FromResource("Dravetra.Images.avatardefault.png");
            }
        }
    }
}
