// Stand-in for FFImageLoading.Forms' CachedImage: an image (the console shows images by name only).
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public bool DownsampleToViewSize { get; set; }
    }
}
