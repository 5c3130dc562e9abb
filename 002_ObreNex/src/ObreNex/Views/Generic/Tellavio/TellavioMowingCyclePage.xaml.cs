using ObreNex.Models.Generic.Mowat;
using ObreNex.Models.Generic.Tellavio;
using ObreNex.ViewModels;
using ObreNex.ViewModels.Generic.Global;
using Prism.Navigation;
using Xamarin.Forms;

namespace ObreNex.Views.Generic.Tellavio
{
    public partial class TellavioMowingCyclePage : ContentPage
    {
        public TellavioMowingCyclePage()
        {
            InitializeComponent();
        }
    }
}
