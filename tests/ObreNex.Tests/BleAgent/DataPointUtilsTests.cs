using System;
using System.Linq;
using BleAgent.Command;
using BleAgent.Command.ReadCommand;
using BleAgent.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObreNex.ViewModels.Generic.Ble.DataPoint;
using Xunit;

namespace ObreNex.Tests.BleAgent
{
    public class DataPointUtilsTests
    {
        [Theory]
        [InlineData("AA01 6777 0512345678 9ABC DEF011 00 000000 0000", 0, "\"GW05123456789ABCDEF01100\"")]
        [InlineData("AA02 40191E 0000 0000 2500 34000000 0000000000", 1, "37")]
        [InlineData("AA03 4C56 2411171025 2411 123456 10 240004 0000", 2, "\"LV2411171025241112345610\"")]
        [InlineData("AA04 0A01004C18 00 06 0000 2C01 0000 24 06 000000", 3, "6")]
        [InlineData("AA04 0A01004C18 00 06 0000 2C01 0000 24 06 000000", 4, "300")]
        public void AFrameOfTheBatteryGoesIntoItsDataPointUpload(string frame, int index, string value)
        {
            var device = new MyBatteryDevice("D43B041A2C01");
            new ReadCommand(new ReadBuffer(Convert.FromHexString(frame.Replace(" ", "")))).DataProcess(device);
            var upload = JArray.Parse(DataPointUtils.GetJsonFromDevice(device)).Single();
            Assert.Equal("D43B041A2C01", (string)upload["mac"]);
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, upload["datapoints"].Select(p => (int)p["index"]).Distinct());
            Assert.Equal(value, upload["datapoints"].Last(p => (int)p["index"] == index)["value"].ToString(Formatting.None));
        }
    }
}
