/*
 * Per-mower record of what the app last showed (error time and event id, notification id, pin
 * request time) plus the mower's main version.
 */
namespace ApplicationInterfaces.Repositories
{
    using System;

    public class MowerStateDto
    {
        public int DeviceId { get; set; }

        public long LastErrorShownTimeStamp { get; set; }

        public int LastErrorEventId { get; set; }

        public int LastNotificationId { get; set; }

        public DateTime LastPinCodeRequestShownTimeStamp { get; set; }

        public MowerVersion MainVersion { get; set; }
    }
}
