/*
 * Chooses a template by item type: DeviceItem instances get MowerTemplate, and anything else,
 * including null, gets BatteryTemplate.
 */
using ObreNex.ViewDTO;
using Xamarin.Forms;

namespace ObreNex.Views.ReusableControls
{
    public class DeviceDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MowerTemplate { get; set; }
        public DataTemplate BatteryTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return (item is DeviceItem  ? MowerTemplate : BatteryTemplate);
        }
    }

}
