using BleAgent;
using Xunit;
using static BleAgent.BLEDeviceOperator;

namespace ObreNex.Tests.BleAgent
{
    public class BLEWrapperTests
    {
        // the wrapper keeps a device under its address in capitals without colons, as ConnectAsync takes it
        [Fact]
        public void AnAddressWithColonsOrSmallLetters_ReachesTheDeviceConnectedByIt()
        {
            var wrapper = new BLEWrapper();
            wrapper.AddDevice2Dic("d4:3b:04:1a:2c:01");
            var device = wrapper.DeviceDic["D43B041A2C01"];
            device.connState = MyConnectionProgress.ConnectSuccessFul;

            Assert.True(wrapper.IsDeviceConnected("d4:3b:04:1a:2c:01"));
            wrapper.DisconnectSpecifyDevice("D4:3B:04:1A:2C:01");
            Assert.Equal(MyConnectionProgress.ConnectFail, device.connState);
        }
    }
}
