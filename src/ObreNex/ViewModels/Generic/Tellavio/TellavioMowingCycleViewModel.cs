/*
 * Provides the mowing cycle history screen with forty generated rows built in the constructor; the
 * view binds to CycleHistory.
 */
using ApplicationInterfaces.PairingDevice;
using ObreNex.ViewModels.ViewDTO;
using Prism.Commands;
using Prism.Navigation;
using System.Collections.ObjectModel;

namespace ObreNex.ViewModels.Generic.Tellavio
{
    public class TellavioMowingCycleViewModel : BaseViewModel
    {
        

        public TellavioMowingCycleViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationService = navigationService;
            // CycleHistory can be used here because field initialisers run before the constructor
            // body, even though the field is declared below. For i = 3 a row gets "01/3 - 8h", "6
            // min" and "3h".
            for (int i = 0; i < 40; i++)
                CycleHistory.Add(new MowingCycleItem(
                    $"01/{i} - 8h", 
                    $"{i*2} min",
                    $"{i}h"));
        }
        private ObservableCollection<MowingCycleItem> _cycleHistory = new ObservableCollection<MowingCycleItem>();


        public ObservableCollection<MowingCycleItem> CycleHistory
        {
            get { return _cycleHistory; }
            set { SetProperty(ref _cycleHistory, value); }
        }
    }
}
