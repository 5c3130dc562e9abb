/*
 * Implements the IBrandDesign colour set for this brand. Background, header and menu button return
 * one shared hex value, and the menu is black with white text. Each getter builds its Color on
 * every read. The same hex is also typed as a literal in the CSS from GetCssStyle, so a colour
 * change must be repeated there.
 */
using ApplicationInterfaces.Brandings;
using Xamarin.Forms;
namespace Dravetra
{
    public partial class DravetraClass : IBrandDesign
    {
        public Color BackgroundColor
        {
            get
            {
                return Color.FromHex("CE0E2D");
            }
        }

        public Color HeaderColor
        {
            get
            {
                return Color.FromHex("CE0E2D");
            }
        }

        public Color MenuBackgroundColor
        {
            get
            {
                return Color.Black;
            }
        }

        public Color MenuButtonColor
        {
            get
            {
                return Color.FromHex("CE0E2D");
            }
        }

        public Color MenuTextColor
        {
            get
            {
                return Color.White;
            }
        }
    }
}
