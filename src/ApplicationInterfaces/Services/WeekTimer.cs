/*
 * One timer slot: start hour and minute, a length in minutes and an enabled flag.
 */
namespace ApplicationInterfaces.Services
{
    public class WeekTimer
    {
        public byte StartHour { get; set; }

        public byte StartMinute { get; set; }

        /// <summary>
        /// Length in minutes
        /// </summary>
        public ushort LengthMinutes { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Maps IsEnabled to a byte, 1 for true and 0 for false.
        /// </summary>
        public byte IsEnabledToByte()
        {
            if (IsEnabled)
            {
                return 1;
            }

            return 0;
        }
    }
}
