/*
 * Reply with an unsigned UtcTime and a signed TimeZoneOffset, each keyed by its property name.
 */
namespace ApplicationModels.Models.Device
{
    public class TimeResponse : ReturnResponseBase
    {
        public uint UtcTime { get; set; }
        public int TimeZoneOffset { get; set; }
    }
}
