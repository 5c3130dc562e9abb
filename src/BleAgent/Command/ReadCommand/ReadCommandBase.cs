using System;

namespace BleAgent.Command.ReadCommand
{
    /// <summary>
    /// Holds the byte codes for request and reply types, product and battery kinds, and lock and
    /// DFU commands, plus the buffer that derived readers decode from.
    /// </summary>
    public class ReadCommandBase
    {
        //Sect Command Header
        public const byte CommandHeader0xaa = 0xaa;

        //Sect Request and Reply Field Start
        public const byte Type0x01 = 0x01; //Battery properties of the battery pack: product number, work order information, etc.

        public const byte Type0x02 = 0x02; //Product information

        public const byte Type0x03 = 0x03; //Charger properties of the battery pack: product number, work order information, etc.

        public const byte Type0x04 = 0x04; //Battery running status

        /// <summary>
        /// Holds only the first code of the range its name covers, so it equals 0x05.
        /// </summary>
        public const byte Type0x05To0x0a = 0x05;

        //The latter need to know the code sent
        public const byte GetCellInOutVoltHeader = 0x1f; //Single body voltage information saving time

        //Factory statistics inquiry
        public const byte FactoryStatistics = 0x0b;

        //The active upload information of the battery pack
        public const byte BatteryAutoSent = 0x20;

        /// <summary>
        /// Public and reassignable; the constructor sets it to whatever buffer it is given.
        /// </summary>
        public ReadBuffer readBuffer;

        //Sect Request and Reply Field End

        public const byte Charger = 0x00;
        /// <summary>
        /// Device kinds 0x00 to 0x05, read by GetProductType when byteNum is 1.
        /// </summary>
        public const byte CutGrass = 0x01; // 推草机
        public const byte BitGrass = 0x02; // 打草机
        public const byte CutBranch = 0x03; // 修枝一体机
        public const byte ChainSaq = 0x04; // 链锯
        public const byte AirBlower = 0x05; // 吹风机

        //Battery flow
        public const byte TraditionalBattery = 0x00; //Traditional battery pack
        /// <summary>
        /// Battery kinds reuse the values 0x00 and 0x01 of Charger and CutGrass, so only the byte
        /// position tells the two tables apart.
        /// </summary>
        public const byte PersentBattery = 0x01; //Battery with volume

        /// <summary>
        ///0x80 is written in the set password
        /// </summary>
        public const byte TypeSetPsw0x80 = 0x80;

        /// <summary>
        ///Unlock the BMS/device
        /// </summary>
        public const byte TypeUnlock0x81 = 0x81;

        /// <summary>
        ///Lock the BMS/device
        /// </summary>
        public const byte TypeLock0x82 = 0x82;

        /// <summary>
        ///Match the device to ID (take effect during DFU process)
        /// </summary>
        public const byte TypeSetId0x83 = 0x83;

        /// <summary>
        ///Confirmation action (take effect during DFU process)
        /// </summary>
        public const byte TypeConfirm0x84 = 0x84;

        /// <summary>
        ///Update firmware (DFU)
        /// </summary>
        public const byte TypeDfu0x85 = 0x85;

        /// <summary>
        ///Notify the BMS/device to review the change (need to be cut to ROM8) (DFU)
        /// </summary>
        public const byte TypeNotify0x86 = 0x86;

        /// <summary>
        ///DFU revision
        /// </summary>
        public const byte TypeFirmwareId0x87 = 0x87;

        /// <summary>
        /// The buffer is stored as passed, with no null check.
        /// </summary>
        public ReadCommandBase(ReadBuffer readBuffer)
        {
            this.readBuffer = readBuffer;
        }

        /// <summary>
        /// Writes straight to standard output, one line per call, with no level or filtering.
        /// </summary>
        public void CustomLog(string msg)
        {
            Console.WriteLine(msg);
        }
    }
}
