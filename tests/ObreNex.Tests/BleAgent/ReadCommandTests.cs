using BleAgent.Command;
using BleAgent.Command.Exceptions;
using BleAgent.Command.ReadCommand;
using BleAgent.Models;
using Xunit;
using static ObreNex.Tests.BleAgent.WriteCommandTests;

namespace ObreNex.Tests.BleAgent
{
    public class ReadCommandTests
    {
        private static MyBatteryDevice Parse(string frame, MyBatteryDevice device = null)
        {
            device = device ?? new MyBatteryDevice("AABBCCDDEEFF");
            new ReadCommand(new ReadBuffer(Hex(frame))).DataProcess(device);
            return device;
        }

        // 'c' 'y' | product number | date | serial | type bit0 = dual voltage | pack V | capacity | factory
        [Theory]
        [InlineData("01", true)]
        [InlineData("03", false)]
        public void IdFrame_GivesChargerOrBatteryIdAndPackData(string type, bool isCharger)
        {
            var device = Parse($"AA {type} 63 79 19 11 1E 20 21 19 12 10 AB CD 11 24 28 04 00 00");

            Assert.Equal(isCharger ? "CY19111E2021191210ABCD11" : null, device.ChargerId);
            Assert.Equal(isCharger ? null : "CY19111E2021191210ABCD11", device.Battery_id);
            Assert.Equal((36, 40, 4, 7), (device.Battery_vol, device.Battery_flow, device.Factory_code, device.BatteryType));
            Assert.True(device.IsReceiveData);
        }

        [Fact]
        public void IdFrame_WithEmptyPackFields_KeepsPackDataAndIsSingleVoltage()
        {
            var device = new MyBatteryDevice("AABBCCDDEEFF") { Battery_vol = 18, Battery_flow = 20, Factory_code = 5 };

            Parse("AA 03 63 79 19 11 1E 20 21 19 12 10 AB CD 00 00 00 00 00 00", device);

            Assert.Equal((18, 20, 5, 6), (device.Battery_vol, device.Battery_flow, device.Factory_code, device.BatteryType));
        }

        [Fact]
        public void ToolFrame_GivesStatusTemperaturesAndLittleEndianCounters()
        {
            var device = Parse("AA 02 41 2D 1E 10 27 7B 00 34 12 01 00 01 00 00 00 00 00 00");

            Assert.Equal((0x41, 45, 30, 10000, 123), (device.DeviceStatus, device.Device_temp, device.ControlDevice_temp, device.Device_speed_of_revolution, device.Work_electric));
            Assert.Equal((4660, 65537), (device.Charge_discharge_num, device.Charger_insert_num));
        }

        [Theory]
        [InlineData("00", false)]
        [InlineData("01", true)]
        [InlineData("FF", true)]
        public void RunFrame_GivesLockStateAndMaskedBatteryValues(string lockByte, bool locked)
        {
            var device = Parse($"AA 04 8D 02 83 D5 28 {lockByte} 05 64 00 2C 01 10 0E 00 00 24 07 00");

            Assert.Equal(locked, device.Is_battery_lock);
            Assert.Equal((13, 2, 3, 85, 40, 5), (device.Battery_serial, device.Battery_and, device.Battery_status, device.Battery_soc, device.Current_max_temp, device.Battery_mcu_version));
            Assert.Equal((100, 300, 3600, 36, 7), (device.I_sum, device.Battery_left_time, device.V_sum, device.Battery_vol, device.BatteryType));
        }

        [Fact]
        public void AutoSentFrame_GivesStatusChargeAndDisconnectRequest()
        {
            var device = Parse("AA 20 03 40 4B 1C 01 00 00");

            Assert.Equal((3, 75, 28, true, false), (device.Battery_status, device.Battery_soc, device.Cur_temp, device.IsChargeFull, device.IsNeedDisconnect));
        }

        // identify = bytes 2..6 as two decimal digits each, one leading '0' dropped
        [Theory]
        [InlineData("AA 87 04 14 02 28 01 06 00", "420024001", 6)]
        [InlineData("AA 87 0C 94 02 28 01 8B 00", "12148024001", 11)]
        public void FirmwareIdFrame_GivesDfuIdentifyAndSoftwareVersion(string frame, string identify, int version)
        {
            var device = Parse(frame);

            Assert.Equal((identify, version), (device.DfuIdentify, device.Battery_mcu_version));
        }

        [Theory]
        [InlineData("AA 04 8D 02 83 D5 28 00 05 64 00 2C 01 10 0E 24 07 00 00")]
        [InlineData("AB 04 8D 02 83 D5 28 00 05 64 00 2C 01 10 0E 24 07 00 00 00")]
        [InlineData("AA 87 04 14 02 28 01 06")]
        [InlineData("AA 20 03 40 4B 1C 01 00 00 00")]
        [InlineData("AA 04")]
        public void FrameOfWrongLengthOrHeader_IsIgnored(string frame)
        {
            var device = Parse(frame, new MyBatteryDevice("AABBCCDDEEFF") { Battery_soc = 55, Battery_mcu_version = 9 });

            Assert.Equal((55, 9), (device.Battery_soc, device.Battery_mcu_version));
        }

        [Theory]
        [InlineData("AA 1F 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00", true)]
        [InlineData("AA 1F 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00", false)]
        [InlineData("AA 04 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00", false)]
        [InlineData("AB 1F 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00", false)]
        public void OnlyA20ByteAA1FFrame_EndsTheConfigBurst(string frame, bool last)
        {
            Assert.Equal(last, new ReadCommand(new ReadBuffer(Hex(frame))).IsLastData_0x1f());
        }

        [Theory]
        [InlineData("10 01 01", "[DFU]ROC_StartDFU Success")]
        [InlineData("10 03 00", "[DFU]ROC_ReceFirmwareImage")]
        [InlineData("11 01 01", null)]
        [InlineData("10 01", null)]
        public void DfuResponse_IsReadWhenItIsAThreeByteResponse(string frame, string result)
        {
            Assert.Equal(result, new DfuReadCommand(new ReadBuffer(Hex(frame))).DataProcess());
        }

        [Theory]
        [InlineData("10 02 02", "[DFU]ROC_InitDfuParam Invalid State")]
        [InlineData("10 04 05", "[DFU]ROC_ValidateFirmware CRC Error")]
        [InlineData("10 03 09", "[DFU]ROC_ReceFirmwareImage Unknown DFU Error!")]
        public void DfuResponseWithFailedStatus_Throws(string frame, string message)
        {
            var error = Assert.Throws<DfuException>(() => new DfuReadCommand(new ReadBuffer(Hex(frame))).DataProcess());

            Assert.Equal(message, error.Message);
        }
    }
}
