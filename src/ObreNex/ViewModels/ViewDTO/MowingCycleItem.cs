/*
 * Row for a mowing cycle list, with cut, search and charge times kept as preformatted strings and
 * never parsed.
 */
namespace ObreNex.ViewModels.ViewDTO
{
    public class MowingCycleItem
    {
        public MowingCycleItem(string cutTime, string searchTime, string chargeTime)
        {
            CutTime = cutTime;
            SearchTime = searchTime;
            ChargeTime = chargeTime;
        }

        public string CutTime { get; set; }
        public string SearchTime { get; set; }
        public string ChargeTime { get; set; }
    }
}
