/*
 * Builds the JSON that reports battery data points for one device. Each point is a dictionary
 * holding an index and a value. The points go in a list under "datapoints" next to the "mac"
 * address, and that item is wrapped in a one-element array. GetJsonFromDevice fills indexes 0 to 4
 * from a MyBatteryDevice and sends them through GetJsonFromList.
 */
using ApplicationModels.Models.Device_BLE;
using ApplicationModels.Models.Http;
using BleAgent.Models;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ObreNex.ViewModels.Generic.Ble.DataPoint
{
    public class DataPointUtils
    {
        /// <summary>
        /// These key names appear verbatim in the serialized JSON, so renaming one changes the
        /// output format.
        /// </summary>
        public const string DataPointListKey = "datapoints";
        public const string MacAddressKey = "mac";
        public const string DataPointIndexKey = "index";
        public const string DataPointKey = "value";

        /// <summary>
        /// Data point numbers. Only the integer is written, as the "index" field, so the number and
        /// not the constant name identifies the field in the JSON.
        /// </summary>
        private const int ToolsChargerID = 0;
        private const int ChargeDisChargeTimes = 1;
        private const int BatteryID = 2;
        private const int BatteryFirmwareVersion = 3;
        private const int RemainLife = 4;
        private const int FaultCounter = 5;
        private const int MaxChargeTemp = 6;
        private const int MaxDisChargeTemp = 7;
        private const int MaxDisChargeCurrent = 8;
        private const int MaxChargeCurrent = 9;
        private const int MaxPressureDiff = 10;
        private const int FaultInformation = 11;
        private const int MaxCellVoltage = 12;
        private const int MinCellVoltage = 13;
		private const int PCBSN = 14;
		/// <summary>
		/// Unlike the other indexes this one is public, so code outside this class can build a
		/// location point with GetOneDataPoint.
		/// </summary>
		public const int LOCATION_INDEX = 15;


		/// <summary>
		/// Example: GetOneDataPoint(4, 120) returns a dictionary with index 4 and value 120. The
		/// value is serialized as whatever JSON type it holds.
		/// </summary>
		public static IDictionary<string, object> GetOneDataPoint(int index, object value)
        {
            IDictionary<string, object> dataPoint = new Dictionary<string, object>();
            dataPoint.Add(DataPointIndexKey, index);
            dataPoint.Add(DataPointKey, value);
            return dataPoint;
        }

        /// <summary>
        /// Gives the same shape as GetJsonFromList with a one-item list:
        /// [{"datapoints":[point],"mac":macAddress}].
        /// </summary>
        public static string GetJsonFromDictionary(IDictionary<string, object> datapoint, string macAddress)
        {
            List<IDictionary<string, object>> datapoints = new List<IDictionary<string, object>>();
            datapoints.Add(datapoint);

            IDictionary<string, object> dataPostItem = new Dictionary<string, object>();
            dataPostItem.Add(DataPointListKey, datapoints);
            dataPostItem.Add(MacAddressKey, macAddress);
            // The outer one-element list makes the top level of the JSON an array rather than an
            // object.
            return Newtonsoft.Json.JsonConvert.SerializeObject(new List<object>() { dataPostItem });
        }

        public static string GetJsonFromList(List<IDictionary<string, object>> datapoints, string macAddress)
        {
            IDictionary<string, object> dataPostItem = new Dictionary<string, object>();
            dataPostItem.Add(DataPointListKey, datapoints);
            dataPostItem.Add(MacAddressKey, macAddress);
            return Newtonsoft.Json.JsonConvert.SerializeObject(new List<object>() { dataPostItem });
        }

        // Define the Json string to update datapoints.
        public static string GetJsonFromDevice(MyBatteryDevice bleDevice)
        {
            List<IDictionary<string, object>> datapoints = new List<IDictionary<string, object>>();

            datapoints.Add(GetOneDataPoint(ToolsChargerID, bleDevice.ChargerId));
            datapoints.Add(GetOneDataPoint(ChargeDisChargeTimes, bleDevice.Charge_discharge_num));
            datapoints.Add(GetOneDataPoint(BatteryID, bleDevice.Battery_id));
            datapoints.Add(GetOneDataPoint(BatteryFirmwareVersion, bleDevice.Battery_mcu_version));
			datapoints.Add(GetOneDataPoint(RemainLife, bleDevice.Battery_left_time));

			// Sends charger id, charge/discharge count, battery id, firmware version and remaining
			// life as indexes 0 to 4, keyed by the device's MAC address.
			return GetJsonFromList(datapoints, bleDevice.MacAddress);
        }
    }
}
