/*
 * A ProgressBar subclass that adds no behavior of its own and is used as a distinct control type.
 */
using Xamarin.Forms;

namespace ObreNex.Views.ReusableControls
{
    public class BatteryProgress : ProgressBar
    {
        public BatteryProgress()
        {

        }
 
    }

}
