/*
 * Bindable holder for a navigation reference and a registration command; the constructor ignores
 * its DeviceItem argument and sets neither property.
 */
using ObreNex.ViewDTO;
using Prism.Mvvm;
using System.Windows.Input;
using Xamarin.Forms;

namespace ObreNex.ViewModels
{
    public class DeviceRegistrationViewModel : BindableBase
    {
        public INavigation Navigation { get; set; }
        public ICommand RegisterDevice { get; set; }

        public DeviceRegistrationViewModel(ref DeviceItem model)
        {
        }
    }
}
