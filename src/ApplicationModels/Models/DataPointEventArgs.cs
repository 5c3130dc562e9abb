/*
 * Event data carrying one data point's device id, index, JSON-encoded value and last update time.
 */
using System;

namespace ApplicationModels.Models
{
    public class DataPointEventArgs : EventArgs
    {
        public int DeviceId { get; set; }
        public int DataPointIndex { set; get; }
        public string JsonValue { set; get; }
        public DateTime LastUpdatedValue { set; get; }
    }
}
