using ApplicationModels.Enums;
using Services.Helper;
using Xunit;

namespace ObreNex.Tests.Services
{
    public class PacketBuilderTests
    {
        // parameter id (2 bytes LE) | data length (1 byte) | data: byte as is, ushort/int/uint little-endian,
        // string as big-endian length + UTF-8; with CRC the builder appends its CRC field
        [Theory]
        [InlineData(false, "E400040000D204", XlinkParameter.StartMowerCommand, (ushort)0, (ushort)1234)]
        [InlineData(false, "420100", XlinkParameter.GetAllWeekTimer)]
        [InlineData(false, "9A000800F15365100E0000", XlinkParameter.SetClock, 1700000000u, 3600)]
        [InlineData(false, "A20001FF", XlinkParameter.SetUseWire, (byte)0xFF)]
        [InlineData(false, "01000400024869", XlinkParameter.CustomMessage, "Hi")]
        [InlineData(true, "E200020000crcstuff", XlinkParameter.StopMowerCommand, (ushort)0)]
        public void Packet_HoldsIdLengthAndData(bool useCrc16, string packet, XlinkParameter parameter, params object[] data)
        {
            // For example, StartMowerCommand with (ushort)0 and (ushort)1234 gives length 04, then
            // 0000, then D204, since 1234 is 0x04D2 stored low byte first. The casts matter: each
            // value's type picks its encoding.
            Assert.Equal(packet, new PacketBuilder(useCrc16).BuildPackage(parameter, data));
        }
    }
}
