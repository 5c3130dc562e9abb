/*
 * Holds one battery's cloud identity plus values parsed from its BLE frames, grouped by the frame
 * types named in the regions. It can be built from a MAC address alone or from a cloud Device.
 * UpdateFromOtherBattery merges a newer cloud read into an existing object and leaves the frame
 * values untouched.
 */
namespace BleAgent.Models
{
    /// <summary>
    /// A battery/tool of the user: its cloud identity and the state parsed from its BLE frames
    /// </summary>
    public class MyBatteryDevice
    {
        public MyBatteryDevice(string macAddress)
        {
            MacAddress = macAddress;
        }

        /// <summary>
        /// ModelNumber is taken from device.name, the same as DeviceName. LockAccount and
        /// Production_date are not set by this constructor.
        /// </summary>
        public MyBatteryDevice(ApplicationModels.Models.Device.Device device)
        {
            MacAddress = device.mac;
            DeviceID = device.id;
            DeviceName = device.name;
            ModelNumber = device.name;
            Serial_num = device.sn;
        }

        #region cloud
        public string MacAddress { get; set; }
        public int DeviceID { get; set; }
        public string DeviceName { get; set; }
        public string LockAccount { get; set; }
        public string ModelNumber { get; set; }
        public string Serial_num { get; set; }
        public string Production_date { get; set; }
        #endregion

        #region 0x01 0x03
        public string ChargerId { get; set; }
        public string Battery_id { get; set; }
        public int Battery_vol { get; set; }
        public int Battery_flow { get; set; }
        public int Factory_code { get; set; }
        public int BatteryType { get; set; }
        public bool IsReceiveData { get; set; }
        #endregion

        #region 0x02
        public int DeviceStatus { get; set; }
        public int Device_temp { get; set; }
        public int ControlDevice_temp { get; set; }
        public int Device_speed_of_revolution { get; set; }
        public int Work_electric { get; set; }
        public int Charge_discharge_num { get; set; }
        public int Charger_insert_num { get; set; }
        #endregion

        #region 0x04 0x20 0x87
        public int Battery_serial { get; set; }
        public int Battery_and { get; set; }
        public int Battery_status { get; set; }
        public int Battery_soc { get; set; }
        public int Current_max_temp { get; set; }
        public bool Is_battery_lock { get; set; }
        public int Battery_mcu_version { get; set; }
        public int I_sum { get; set; }
        public int Battery_left_time { get; set; }
        public int V_sum { get; set; }
        public int Cur_temp { get; set; }
        public bool IsChargeFull { get; set; }
        public bool IsNeedDisconnect { get; set; }
        public string DfuIdentify { get; set; }
        #endregion

        /// <summary>
        /// Take the cloud identity of the same battery read again; the state parsed from its frames stays
        /// </summary>
        public void UpdateFromOtherBattery(MyBatteryDevice other)
        {
            // DeviceID is copied even when other was built from a MAC address alone, where it is
            // still 0.
            DeviceID = other.DeviceID;
            // Name, model and serial move together, and only when other has a name, so an other
            // built from a MAC address alone leaves them as they were.
            if (other.DeviceName != null)
            {
                DeviceName = other.DeviceName;
                ModelNumber = other.ModelNumber;
                Serial_num = other.Serial_num;
            }
        }
    }
}
