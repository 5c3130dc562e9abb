/*
 * Declares four get-only image auto-properties with no initializers; such properties can only be
 * assigned while an instance is constructed, and otherwise stay null.
 */
using Xamarin.Forms;

namespace Dravetra
{
    public partial class DravetraClass
    {
        public ImageSource BleLawnMowers4035
        {
            get;
        }

        public ImageSource BleTakePhoto
        {
            get;
        }

        public ImageSource BleDeviceItemIcon
        {
            get;
        }

        public ImageSource BleDeviceItemFootIcon
        {
            get;
        }
    }
}
