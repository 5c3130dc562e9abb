/*
 * Display row for a battery history list that holds a date text and a charge time text exactly as
 * given.
 */
namespace ObreNex.ViewModels.ViewDTO
{
    public class BatteryHistoryItem
    {
        public BatteryHistoryItem(string date, string chargeTime)
        {
            Date = date;
            ChargeTime = chargeTime;
        }

        public string Date { get; set; }
        public string ChargeTime { get; set; }
    }
}
