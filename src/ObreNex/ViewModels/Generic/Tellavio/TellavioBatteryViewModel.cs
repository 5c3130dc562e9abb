/*
 * Supplies the battery and charge history screen with fixed heading strings and forty generated
 * history rows, all set in the constructor with no service calls. The view binds to the four text
 * properties and to BatteryHistory, and each setter raises change notification through
 * SetProperty.
 */
using ApplicationInterfaces.PairingDevice;
using ApplicationInterfaces.Repositories;
using ObreNex.Enums;
using ObreNex.ViewModels.ViewDTO;
using Prism.Commands;
using Prism.Navigation;
using System.Collections.ObjectModel;
using Xamarin.Forms;


namespace ObreNex.ViewModels.Generic.Tellavio
{
    public class TellavioBatteryViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as an empty collection so the constructor can add rows to it directly. Rows added
        /// this way notify the view through the collection itself; assigning a new collection
        /// through the setter notifies through SetProperty.
        /// </summary>
        private ObservableCollection<BatteryHistoryItem> _batteryHistory = new ObservableCollection<BatteryHistoryItem>();


        public ObservableCollection<BatteryHistoryItem> BatteryHistory
        {
            get { return _batteryHistory; }
            set { SetProperty(ref _batteryHistory, value); }
        }

        private string _batteryTitle;
        private string _dateText;
        private string _chargeTimeText;
        private string _subHeader;

        public string BatteryTitle
        {
            get { return _batteryTitle; }
            set { SetProperty(ref _batteryTitle, value); }
        }

        public string DateText
        {
            get { return _dateText; }
            set { SetProperty(ref _dateText, value); }
        }

        public string ChargeTimeText
        {
            get { return _chargeTimeText; }
            set { SetProperty(ref _chargeTimeText, value); }
        }

        public string SubHeader
        {
            get { return _subHeader; }
            set { SetProperty(ref _subHeader, value); }
        }
        public TellavioBatteryViewModel(INavigationService navigationService) : base(navigationService)
        {
            BatteryTitle = "Battery & charge history";
            SubHeader = "Keep track of your mowers battery";
            DateText = "Date";
            ChargeTimeText = "Charge";
            // Builds sample rows for i from 0 to 39. For example, i = 5 gives the pair "01/5" and
            // "5h".
            for (int i = 0; i < 40; i++)
                BatteryHistory.Add(new BatteryHistoryItem($"01/{i}", $"{i}h"));
            
        }
    }
}
