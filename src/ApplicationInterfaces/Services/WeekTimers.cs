/*
 * Holds two timer slots for each day from Monday to Sunday, fourteen WeekTimer properties named by
 * day and slot number. No constructor assigns them, so each starts as null until set, and code
 * reading a slot should check for that.
 */
namespace ApplicationInterfaces.Services
{
    public class WeekTimers
    {
        public WeekTimer Monday1 { get; set; }

        public WeekTimer Monday2 { get; set; }

        public WeekTimer Tuesday1 { get; set; }

        public WeekTimer Tuesday2 { get; set; }

        public WeekTimer Wednesday1 { get; set; }

        public WeekTimer Wednesday2 { get; set; }

        public WeekTimer Thursday1 { get; set; }

        public WeekTimer Thursday2 { get; set; }

        public WeekTimer Friday1 { get; set; }

        public WeekTimer Friday2 { get; set; }

        public WeekTimer Saturday1 { get; set; }

        public WeekTimer Saturday2 { get; set; }

        public WeekTimer Sunday1 { get; set; }

        public WeekTimer Sunday2 { get; set; }
    }
}
