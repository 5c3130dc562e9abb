/*
 * Decodes notification frames read through a ReadBuffer. Each frame begins with 0xaa, and the next
 * byte, the type, chooses a parser for a fixed-length frame. One DataProcess overload turns the
 * frame into readable multi-line text. The other writes the decoded fields into a MyBatteryDevice.
 * Each parser checks the total frame length again, then reads its fields in order after the header
 * and type bytes that DataProcess has already consumed.
 */
using System;
using System.Linq;
using System.Text;
using BleAgent.Models;

namespace BleAgent.Command.ReadCommand
{
    public class ReadCommand : ReadCommandTransfer
    {
        public ReadCommand(ReadBuffer readBuffer) : base(readBuffer)
        {
        }

        /// <summary>
        /// Returns null for a null or under-3-byte buffer, a first byte other than 0xaa, or a type
        /// not listed below. Otherwise it returns the chosen parser's text, which is itself null on
        /// a length mismatch.
        /// </summary>
        public string DataProcess()
        {
            if (readBuffer == null || readBuffer.GetBytes().Length < 3)
            {
                return null;
            }

            // Consumes the header byte, so the next ReadByte yields the frame's type.
            if (readBuffer.ReadByte() != CommandHeader0xaa)
            {
                return null;
            }

            int type = readBuffer.ReadByte();
            switch (type)
            {
                // Types 0x01 and 0x03 share one text layout.
                case Type0x01:
                case Type0x03:
                    return Received0x01or0x03Back();

                case Type0x02:
                    return Received0x02();

                case Type0x04:
                    return Received0x04();

                case BatteryAutoSent:
                    return Received0x20Back();

                // Acknowledgements for types 0x80 through 0x86 share the 5-byte reply layout; 0x87
                // has its own parser.
                case TypeSetPsw0x80:
                case TypeUnlock0x81:
                case TypeLock0x82:
                case TypeSetId0x83:
                case TypeConfirm0x84:
                case TypeDfu0x85:
                case TypeNotify0x86:
                    return Received0x8XBack();

                case TypeFirmwareId0x87:
                    return Received0x87();
            }

            return null;
        }

        /// <summary>
        /// Expects a 20-byte frame. Date fields use D2 padding, so 5 prints as "05". The serial
        /// number joins three reads, so 1, 2 and 3 print as "10203".
        /// </summary>
        public string Received0x01or0x03Back()
        {
            if (readBuffer == null || readBuffer.GetBytes().Length != 20)
            {
                CustomLog("readBuffer is null or readBuffer's length != 20");
                return null;
            }

            var sBuilder = new StringBuilder("\n Battery or external device information traceability:");

            // Each manufacturer byte is cast straight to a char, so 0x41 then 0x42 prints as "AB".
            var factoryCodeFirstPart = (char)readBuffer.ReadByte();
            var factoryCodeSecondPart = (char)readBuffer.ReadByte();
            sBuilder.Append($"\n\t Manufacturer code:{factoryCodeFirstPart}{factoryCodeSecondPart}");

            sBuilder.Append($"\n\t Year:{readBuffer.ReadInt():D2}");

            sBuilder.Append($"\n\t Work order issuance date month/day:{readBuffer.ReadInt():D2}{readBuffer.ReadInt():D2}");

            sBuilder.Append($"\n\t Work order serial number:{readBuffer.ReadInt():D2}{readBuffer.ReadInt():D2}");

            sBuilder.Append($"\n\t Production department manufacturing date:{readBuffer.ReadInt():D2}{readBuffer.ReadInt():D2}");

            sBuilder.Append($"\n\t Product serial number(5 digits):" +
                            $"{readBuffer.ReadInt()}{readBuffer.ReadInt():D2}{readBuffer.ReadInt():D2}");

            //Product type
            var productTypeByteNum = readBuffer.ReadByteForce(1);
            // The value from ReadByteForce(1) above selects the table in GetProductType, and this
            // byte is the code looked up in it.
            var productTypeCode = readBuffer.ReadByte();
            sBuilder.Append($"\n\t Product type:{GetProductType(productTypeByteNum, productTypeCode)}");

            sBuilder.Append($"\n\t PACK voltage:{readBuffer.ReadByte()}V");

            // The raw byte is in tenths of an amp-hour, so 25 prints as 2.5Ah.
            sBuilder.Append($"\n\t Monomer hour:{readBuffer.ReadByte() * 0.1:0.0}Ah");

            //Manufacturer code
            sBuilder.Append($"\n\t Factory Code:" + GetFactoryName(readBuffer.ReadByte()));

            return sBuilder.ToString();
        }

        /// <summary>
        /// Expects 20 bytes. The status byte goes through the tool/charger half of ErrorTable, the
        /// two temperatures are single raw bytes, and the speed, current and count come from
        /// ReadBytes2Int(2).
        /// </summary>
        public string Received0x02()
        {
            if (readBuffer == null || readBuffer.GetBytes().Length != 20)
            {
                CustomLog("readBuffer is null or readBuffer's length != 20");
                return null;
            }

            var sBuilder = new StringBuilder();

            sBuilder.Append("\n\t Current tool/charger status:" + ErrorTable(readBuffer.ReadByte(), false));

            sBuilder.Append($"\n\t Motor temperature: {readBuffer.ReadByte()} ℃");

            sBuilder.Append($"\n\t Controller temperature: {readBuffer.ReadByte()} ℃");

            sBuilder.Append($"\n\t Motor speed: {readBuffer.ReadBytes2Int(2)} RPM");

            // Current is in tenths of an amp, so 123 prints as 12.3 A.
            sBuilder.Append($"\n\t Work current: {readBuffer.ReadBytes2Int(2) * 0.1:0.0} A");

            sBuilder.Append($"\n\t Number of discharges: {readBuffer.ReadBytes2Int(2):0.0} 次");

            return sBuilder.ToString();
        }

        /// <summary>
        /// Expects 20 bytes. Both count bytes are masked with 0x7F to drop bit 7, so 0x8D reads as
        /// 13.
        /// </summary>
        public string Received0x04()
        {
            if (readBuffer == null || readBuffer.GetBytes().Length != 20)
            {
                CustomLog("readBuffer is null or readBuffer's lenght != 20");
                return null;
            }

            var sBuilder = new StringBuilder();

            sBuilder.Append("\n\t Number of battery strings:" + (readBuffer.ReadByte() & 0x7F));

            sBuilder.Append("\n\t Battery count:" + (readBuffer.ReadByte() & 0x7F));

            sBuilder.Append("\n\t battery status:" + ErrorTable(readBuffer.ReadByte(), true));

            sBuilder.Append($"\n\t Current SOC(State of Charge): {readBuffer.ReadByte()}%");

            sBuilder.Append($"\n\t Highest Temperature {readBuffer.ReadByte()} ℃");

            // Any nonzero lock byte prints Lock; only 0 prints Unlock.
            sBuilder.Append($"\n\t Current Status :{((readBuffer.ReadByte() & 0x00FF) == 0 ? "Unlock" : "Lock")}");

            sBuilder.Append($"\n\t Firmware version :{readBuffer.ReadByte()}");

            sBuilder.Append($"\n\t Current current:{readBuffer.ReadBytes2Int(2) * 0.1:0.0} A");

            sBuilder.Append($"\n\t Current remaining life:" + readBuffer.ReadBytes2Int(2));

            // A 4-byte value from ReadBytes2Int(4), printed as millivolts without scaling.
            sBuilder.Append($"\n\t Current voltage(mV):{readBuffer.ReadBytes2Int(4)} mV");

            sBuilder.Append($"\n\t Battery pack voltage(V) (adapter to V3.1 protocol):" + readBuffer.ReadByte());

            // As in the 0x01/0x03 text, the value from ReadByteForce(1) selects the GetProductType
            // table for the code byte read next.
            var byteNum = readBuffer.ReadByteForce(1);
            sBuilder.Append($"\n\t Battery type(adapter to V3.1 protocol):" +
                            $"{GetProductType(byteNum, readBuffer.ReadByte())}");

            return sBuilder.ToString();
        }

        /// <summary>
        /// Expects a 9-byte frame. The first status byte goes through the battery half of
        /// ErrorTable, the second through the tool/charger half.
        /// </summary>
        public string Received0x20Back()
        {
            if (readBuffer == null || readBuffer.GetBytes().Length != 9)
            {
                CustomLog("readBuffer is null or readBuffer's lenght 9");
                return null;
            }

            var sBuilder = new StringBuilder();

            sBuilder.Append("\n\t Battery status:" + ErrorTable(readBuffer.ReadByte(), true));

            sBuilder.Append("\n\t peripheral status:" + ErrorTable(readBuffer.ReadByte(), false));

            sBuilder.Append($"\n\t Current SOC(State of Charge): {readBuffer.ReadByte()}%");

            sBuilder.Append($"\n\t battery temperature {readBuffer.ReadByte()} ℃");

            // Only 0x01 prints as full, and below only 0x01 prints Yes; any other value gives the
            // negative.
            sBuilder.Append("\n\t Is the battery fully charged?:"
                            + (readBuffer.ReadByte() == 0x01 ? "full" : "not full"));

            sBuilder.Append("\n\t Does the battery need to be disconnected?:"
                            + (readBuffer.ReadByte() == 0x01 ? "Yes" : "No"));

            return sBuilder.ToString();
        }

        public string Received0x8XBack()
        {
            // Expects exactly 5 bytes.
            if (readBuffer == null || readBuffer.GetBytes().Length != 5)
            {
                CustomLog("readBuffer is null or readBuffer's lenght != 5");
                return null;
            }

            // The two bytes returned by ReadBytesForce(2, 2) are decoded with the platform default
            // encoding; the result is logged and returned unchanged.
            string result = Encoding.Default.GetString(readBuffer.ReadBytesForce(2, 2));
            CustomLog("Result:" + result);
            return result;
        }

        /*
     Identify code 0x87
     * type | data[0](manufacturer_code) | data[1](In_and_type&battery_num) | data[2](book_capacity)  | data[3](hardware_version) | data[4](soft_version)
     *In_and_type: bit7 is the battery type, 0 indicates single voltage, 1 indicates dual voltage;
                          and bit0-bit6 battery strings
     */
        public string Received0x87()
        {
            // Expects exactly 9 bytes, laid out as in the comment above.
            if (readBuffer == null || readBuffer.GetBytes().Length != 9)
            {
                CustomLog("readBuffer is null or readBuffer's lenght != 9");
                return null;
            }

            var sBuilder = new StringBuilder("\n Identify code:");

            //Manufacturer code
            sBuilder.Append($"\n\t Factory code:{GetFactoryName(readBuffer.ReadByte()),3}");

            //Number of battery series
            var seriesNumByte = readBuffer.ReadByte();
            // Per the layout above, bit 7 flags a dual-voltage pack and bits 0 to 6 hold the
            // series count. So 0x8D prints the dual-voltage note and 13 in series.
            if (ByteUtils.GetspecifyBit(seriesNumByte, 7))
            {
                sBuilder.Append("\n\t(Double voltage battery)");
            }

            sBuilder.Append("\n\t Battery in series:" + (seriesNumByte & 0x7F));

            sBuilder.Append("\n\t Battery count:" + (readBuffer.ReadByte() & 0x7F));

            sBuilder.Append("\n\t Monomer hour:" + readBuffer.ReadByte());

            sBuilder.Append("\n\t Hardware version number:" + readBuffer.ReadByte());

            sBuilder.Append("\n\t Software version number:" + readBuffer.ReadByte());

            return sBuilder.ToString();
        }

        /*
     * 解析由蓝牙传入的事件，并将相应的数据填充到myBleDevice中
    */
        public void DataProcess(MyBatteryDevice bleDevice)
        {
            // Makes the same header and type checks as the text overload. Here 0x01 and 0x03 are
            // told apart so the ID lands in ChargerId or Battery_id, and types 0x80 to 0x86 are
            // ignored. A failed check leaves bleDevice unchanged.
            if (bleDevice == null)
                return;
            if (readBuffer == null || readBuffer.GetBytes().Length < 3)
            {
                return;
            }

            if (readBuffer.ReadByte() != CommandHeader0xaa)
            {
                return;
            }

            int type = readBuffer.ReadByte();
            switch (type)
            {
                case Type0x01:
                    Received0x01or0x03Back(bleDevice, true);
                    break;

                case Type0x03:
                    Received0x01or0x03Back(bleDevice, false);
                    break;

                case Type0x02:
                    Received0x02(bleDevice);
                    break;

                case Type0x04:
                    Received0x04(bleDevice);
                    break;

                case BatteryAutoSent:
                    Received0x20Back(bleDevice);
                    break;

                case TypeFirmwareId0x87:
                    Received0x87(bleDevice);
                    break;
            }
        }

        public void Received0x01or0x03Back(MyBatteryDevice bleDevice, bool is0x01Data)
        {
            // Expects 20 bytes. Reads fixed groups of 2, 5, 2 and 3 bytes, then four single bytes:
            // type, pack voltage, flow and factory code.
            if (readBuffer == null || readBuffer.GetBytes().Length != 20)
            {
                CustomLog("readBuffer is null or The data's Length of readBuffer != 20");
                return;
            }

            //Manufacturer code
            byte[] manufacturerCode = readBuffer.ReadBytes(2);

            //Product number
            byte[] productNumber = readBuffer.ReadBytes(5);

            //Year
            byte[] year = readBuffer.ReadBytes(2);

            //Serial number
            byte[] serialNumber = readBuffer.ReadBytes(3);

            //type
            byte productType = readBuffer.ReadByte();

            //Battery pack voltage
            byte packVoltage = readBuffer.ReadByte();

            //Battery flow
            byte batteryFlow = readBuffer.ReadByte();

            byte factoryCode = readBuffer.ReadByte();

            // When type, voltage, flow and factory code are all zero, the device's earlier
            // voltage, flow and factory values are kept.
            if (productType == 0x00 && packVoltage == 0x00 &&
                batteryFlow == 0x00 && factoryCode == 0x00
                )
            {
            }
            else
            {
                bleDevice.Battery_vol = packVoltage;
                bleDevice.Battery_flow = batteryFlow;
                bleDevice.Factory_code = factoryCode;
            }

            // Joins the GetHexBinString output for the product number, year, serial and type
            // bytes, with an empty separator.
            var hexStr = ByteUtils.GetHexBinString(productNumber, "")
                         + ByteUtils.GetHexBinString(year, "")
                         + ByteUtils.GetHexBinString(serialNumber, "")
                         + ByteUtils.GetHexBinString(new[] {productType}, "");

            // The two manufacturer bytes are decoded as UTF-8 and upper-cased, then put in front
            // of the joined string to form the ID.
            string idHead = Encoding.UTF8.GetString(manufacturerCode, 0, manufacturerCode.Length);
            if (is0x01Data)
            {
                bleDevice.ChargerId = string.Format("{0}{1}", idHead.ToUpper(), hexStr);
            }
            else
            {
                bleDevice.Battery_id = string.Format("{0}{1}", idHead.ToUpper(), hexStr);
            }

            //判断电池是否是双电压
            if (ByteUtils.GetspecifyBit(productType, 0))
            {
                // Bit 0 of the product-type byte sets BatteryType to 7 when set and 6 when clear.
                bleDevice.BatteryType = 7;
            }
            else
            {
                bleDevice.BatteryType = 6;
            }

            // Set whenever a frame of the right length was parsed, even when the all-zero case
            // above skipped the pack fields.
            bleDevice.IsReceiveData = true;
        }


        public void Received0x02(MyBatteryDevice bleDevice)
        {
            // Expects 20 bytes. The fields are those of the text overload plus a trailing 4-byte
            // count stored in Charger_insert_num. All values are stored raw, without the 0.1
            // scaling the text applies to current.
            if (readBuffer == null || readBuffer.GetBytes().Length != 20)
            {
                CustomLog("readBuffer is null or The data's Length of readBuffer != 20");
                return;
            }

            int deviceStatus = readBuffer.ReadInt();
            int deviceTemp = readBuffer.ReadInt();
            int controlDeviceTemp = readBuffer.ReadInt();
            int deviceSpeedOfRevolution = readBuffer.ReadBytes2Int(2);
            int workElectric = readBuffer.ReadBytes2Int(2);
            int chargeAndDischarge_num = readBuffer.ReadBytes2Int(2);
            int chargerInsertNum = readBuffer.ReadBytes2Int(4);

            bleDevice.DeviceStatus = deviceStatus;
            bleDevice.Device_temp = deviceTemp;
            bleDevice.ControlDevice_temp = controlDeviceTemp;
            bleDevice.Device_speed_of_revolution = deviceSpeedOfRevolution;
            bleDevice.Work_electric = workElectric;
            bleDevice.Charge_discharge_num = chargeAndDischarge_num;
            bleDevice.Charger_insert_num = chargerInsertNum;
        }

        public void Received0x04(MyBatteryDevice bleDevice)
        {
            // Expects 20 bytes. Every single-byte field up to the temperature is masked with 0x7F,
            // so the status also loses bit 7. BatteryType is written here from a raw byte,
            // replacing the 6 or 7 that Received0x01or0x03Back sets.
            if (readBuffer == null || readBuffer.GetBytes().Length != 20)
            {
                CustomLog("readBuffer is null or The data's Length of readBuffer != 20");
                return;
            }

            int battery_serial = readBuffer.ReadByte() & 0x7F;
            int battery_and_num = readBuffer.ReadByte() & 0x7F;
            int battery_status = readBuffer.ReadByte() & 0x7F;
            int battery_soc = readBuffer.ReadByte() & 0x7F;
            int current_max_temp = readBuffer.ReadByte() & 0x7F;
            bool is_battery_lock = readBuffer.ReadBoolNot0();
            int battery_mcuversion = readBuffer.ReadInt();
            int i_sum = readBuffer.ReadBytes2Int(2);
            int battery_left_time = readBuffer.ReadBytes2Int(2);
            int v_sum = readBuffer.ReadBytes2Int(4);
            int battery_vol = readBuffer.ReadInt();
            int batteryType = readBuffer.ReadInt();

            bleDevice.Battery_serial = battery_serial;
            bleDevice.Battery_and = battery_and_num;
            bleDevice.Battery_status = battery_status;
            bleDevice.Battery_soc = battery_soc;
            bleDevice.Current_max_temp = current_max_temp;
            bleDevice.Is_battery_lock = is_battery_lock;
            bleDevice.Battery_mcu_version = battery_mcuversion;
            bleDevice.I_sum = i_sum;
            bleDevice.Battery_left_time = battery_left_time;
            bleDevice.V_sum = v_sum;
            bleDevice.Battery_vol = battery_vol;
            bleDevice.BatteryType = batteryType;
        }

        public void Received0x20Back(MyBatteryDevice bleDevice)
        {
            // Expects 9 bytes. The second byte is read only to move past it and is not stored.
            // Full and disconnect are true for any nonzero byte, whereas the text version requires
            // exactly 0x01.
            if (readBuffer == null || readBuffer.GetBytes().Length != 9)
            {
                CustomLog("readBuffer is null or The data's Length of readBuffer != 9");
                return;
            }

            int battery_status = readBuffer.ReadInt();
            int curDevice = readBuffer.ReadInt();
            int battery_soc = readBuffer.ReadInt();
            byte cur_temp = readBuffer.ReadByte();
            bool isFull = readBuffer.ReadInt() != 0;
            bool isNeedDisconnect = readBuffer.ReadInt() != 0;

            bleDevice.Battery_status = battery_status;
            bleDevice.Battery_soc = battery_soc;
            bleDevice.Cur_temp = cur_temp;
            bleDevice.IsChargeFull = isFull;
            bleDevice.IsNeedDisconnect = isNeedDisconnect;
        }

        /*
     Identify code 0x87
     * type | data[0](manufacturer_code) | data[1](In_and_type&battery_num) | data[2](book_capacity)  | data[3](hardware_version) | data[4](soft_version)
     *In_and_type: bit7 is the battery type, 0 indicates single voltage, 1 indicates double voltage;
                          and bit0-bit6 battery strings
     */
        public void Received0x87(MyBatteryDevice bleDevice)
        {
            // Expects 9 bytes. Of the sequential reads, only the software version is stored, with
            // bit 7 masked off. DfuIdentify is built from the bytes that ReadBytesForce(2, 5)
            // returns.
            if (readBuffer == null || readBuffer.GetBytes().Length != 9)
            {
                CustomLog("readBuffer is null or The data's Length of readBuffer != 9");
                return;
            }

            string manufacturer_code = GetFactoryName(readBuffer.ReadByte());
            int battery_and_code = readBuffer.ReadByte() & 0x7F;
            int battery_num = readBuffer.ReadByte() & 0x7F;
            int book_capacity = readBuffer.ReadByte() & 0x7F;
            int hardware_version = readBuffer.ReadByte() & 0x7F;
            int soft_version = readBuffer.ReadByte() & 0x7F;
            byte[] identifyByteArray = readBuffer.ReadBytesForce(2, 5);

            bleDevice.Battery_mcu_version = soft_version;

            bleDevice.DfuIdentify = GetDfuIdentifyString(identifyByteArray);
        }

        /// <summary>
        /// Writes each byte in decimal, padded to at least two digits, then drops one leading zero.
        /// So {1, 2, 30} gives "010230", then "10230". A null array throws, the exception is
        /// logged, and an empty string is returned.
        /// </summary>
        private string GetDfuIdentifyString(byte[] identifyByteArray)
        {
            string identifyString = string.Empty;
            try
            {
                identifyByteArray.ToList().ForEach(b => identifyString += b.ToString("00"));
                if (identifyString.StartsWith("0", StringComparison.Ordinal))
                {
                    identifyString = identifyString.Substring(1);
                }
            }
            catch (Exception e)
            {
                Log.MyLog.ShowLine(e.ToString(), false);
            }

            return identifyString;
        }

        /// <summary>
        /// True only for a 20-byte frame whose first two bytes are 0xaa and GetCellInOutVoltHeader
        /// (0x1f). It reads those bytes through the same readBuffer the parsers use.
        /// </summary>
        public bool IsLastData_0x1f()
        {
            if (readBuffer == null || readBuffer.GetBytes().Length != 20)
            {
                return false;
            }

            if (readBuffer.ReadByte() != CommandHeader0xaa)
            {
                return false;
            }

            if (readBuffer.ReadByte() != GetCellInOutVoltHeader)
            {
                return false;
            }

            return true;
        }
    }
}
