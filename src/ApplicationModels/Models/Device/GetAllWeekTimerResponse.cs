/*
 * Flat reply for a whole week of timer settings: seven days with two timers each. Every timer is
 * spread over four integers (start hour, start minute, length in minutes and timer mode), giving
 * 56 fields plus return_code. The property names are the JSON keys themselves, so no JsonProperty
 * attributes are needed, and renaming a property stops it receiving its value. The class does not
 * derive from ReturnResponseBase, so response_time and response_payload are not read here.
 */
namespace ApplicationModels.Models.Device
{
    public class GetAllWeekTimerResponse
    {
        /// <summary>
        /// Fields are not grouped by day, but JSON keys are matched by name, so reordering them
        /// changes nothing. Values are taken as sent; nothing checks hour or minute ranges.
        /// </summary>
        public int wednesday_timer_1_start_time_hour { get; set; }
        public int tuesday_timer_2_start_time_minute { get; set; }
        public int tuesday_timer_2_length_minutes { get; set; }
        public int sunday_timer_2_timer_mode { get; set; }
        public int tuesday_timer_1_timer_mode { get; set; }
        public int tuesday_timer_2_start_time_hour { get; set; }
        public int sunday_timer_2_start_time_minute { get; set; }
        public int tuesday_timer_1_start_time_minute { get; set; }
        public int sunday_timer_2_length_minutes { get; set; }
        public int tuesday_timer_1_length_minutes { get; set; }
        public int sunday_timer_2_start_time_hour { get; set; }
        public int sunday_timer_1_timer_mode { get; set; }
        public int tuesday_timer_1_start_time_hour { get; set; }
        public int sunday_timer_1_start_time_minute { get; set; }
        public int sunday_timer_1_length_minutes { get; set; }
        public int sunday_timer_1_start_time_hour { get; set; }
        public int thursday_timer_1_start_time_hour { get; set; }
        public int thursday_timer_1_start_time_minute { get; set; }
        public int wednesday_timer_2_length_minutes { get; set; }
        public int wednesday_timer_2_timer_mode { get; set; }
        public int wednesday_timer_2_start_time_hour { get; set; }
        public int wednesday_timer_2_start_time_minute { get; set; }
        public int wednesday_timer_1_length_minutes { get; set; }
        public int wednesday_timer_1_timer_mode { get; set; }
        public int wednesday_timer_1_start_time_minute { get; set; }
        public int tuesday_timer_2_timer_mode { get; set; }
        public int thursday_timer_1_timer_mode { get; set; }
        public int thursday_timer_1_length_minutes { get; set; }
        /// <summary>
        /// Monday is the one day declared as a single block. For example, a timer starting at 8:30
        /// arrives as monday_timer_1_start_time_hour 8 and monday_timer_1_start_time_minute 30.
        /// </summary>
        public int monday_timer_1_start_time_hour { get; set; }
        public int monday_timer_1_start_time_minute { get; set; }
        public int monday_timer_1_length_minutes { get; set; }
        public int monday_timer_1_timer_mode { get; set; }
        public int monday_timer_2_start_time_hour { get; set; }
        public int monday_timer_2_start_time_minute { get; set; }
        public int monday_timer_2_length_minutes { get; set; }
        public int monday_timer_2_timer_mode { get; set; }
        public int saturday_timer_1_length_minutes { get; set; }
        public int saturday_timer_1_timer_mode { get; set; }
        public int saturday_timer_1_start_time_hour { get; set; }
        public int saturday_timer_1_start_time_minute { get; set; }
        public int friday_timer_2_length_minutes { get; set; }
        public int friday_timer_2_timer_mode { get; set; }
        public int friday_timer_2_start_time_minute { get; set; }
        public int friday_timer_1_timer_mode { get; set; }
        public int friday_timer_2_start_time_hour { get; set; }
        public int friday_timer_1_start_time_minute { get; set; }
        public int friday_timer_1_length_minutes { get; set; }
        public int thursday_timer_2_timer_mode { get; set; }
        public int friday_timer_1_start_time_hour { get; set; }
        public int thursday_timer_2_start_time_minute { get; set; }
        public int thursday_timer_2_length_minutes { get; set; }
        public int thursday_timer_2_start_time_hour { get; set; }
        /// <summary>
        /// return_code sits among the timer fields rather than first. A key missing from the reply
        /// leaves its property at 0, which looks the same as a real zero.
        /// </summary>
        public int return_code { get; set; }
        public int saturday_timer_2_length_minutes { get; set; }
        public int saturday_timer_2_timer_mode { get; set; }
        public int saturday_timer_2_start_time_hour { get; set; }
        public int saturday_timer_2_start_time_minute { get; set; }
    }
}
