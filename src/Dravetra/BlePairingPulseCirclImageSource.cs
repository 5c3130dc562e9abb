/*
 * Declares a get-only pulse-circle image property, and an avatar name colour that returns
 * MenuTextColor, so the two always match.
 */
using Xamarin.Forms;

namespace Dravetra
{
    public partial class DravetraClass
    {
        public ImageSource BlePairingPulseCirclImageSource
        {
            get;
        }

        public Color AvatarNameColor
        {
            get
            {
                return MenuTextColor;
            }
        }
    }
}
