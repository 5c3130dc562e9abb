/*
 * Declares a get-only image property with no initializer, so it can be assigned only during
 * construction.
 */
using Xamarin.Forms;

namespace Dravetra
{
    public partial class DravetraClass
    {
        public ImageSource ForgotPasswordImageSource
        {
            get;
        }
    }
}
