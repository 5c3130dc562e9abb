using System;
using BleAgent.Command.Exceptions;
using BleAgent.Command.WriteCommand;
using Xunit;

namespace ObreNex.Tests.BleAgent
{
    public class WriteCommandTests
    {
        private readonly WriteCommand _command = new WriteCommand();

        [Theory]
        [InlineData(0x10, null, "02 10 01 02 03 04 05 06 27 0D 0A")]
        [InlineData(0x10, "F0 0F 80 7F 01 02", "02 10 F0 0F 80 7F 01 02 13 0D 0A")]
        [InlineData(0x80, "FF FF FF FF FF FF", "02 80 FF FF FF FF FF FF 7C 0D 0A")]
        [InlineData(0x81, null, "02 81 00 00 00 00 00 00 83 0D 0A")]
        [InlineData(0x82, null, "02 82 01 00 00 00 00 00 85 0D 0A")]
        [InlineData(0x83, null, "02 83 01 02 03 04 05 06 9A 0D 0A")]
        public void Command_IsHeaderTypeDataChecksumAndEnd(int type, string data, string frame)
        {
            var bytes = data == null ? null : Hex(data);
            var buffer = type switch
            {
                0x10 => bytes == null ? _command.Get0x10Command() : _command.Get0x10Command(bytes),
                0x80 => _command.Get0x80Command(bytes),
                0x81 => _command.Get0x81Command(),
                0x82 => _command.Get0x82Command(),
                _ => _command.Get0x83Command(),
            };

            Assert.Equal(Hex(frame), buffer.GetBytes());
        }

        // key = last 6 bytes of MD5("PRODUCT_SECRET_KEY_PLACEHOLDER" + MAC in upper case without colons)
        [Theory]
        [InlineData(0x84, "AA:BB:CC:DD:EE:FF", "02 84 9E F6 2B B7 42 16 00 0D 0A")]
        [InlineData(0x85, "aabbccddeeff", "02 85 9E F6 2B B7 42 16 00 0D 0A")]
        [InlineData(0x86, "AA:BB:CC:DD:EE:FF", "02 86 9E F6 2B B7 42 16 00 0D 0A")]
        [InlineData(0x87, "d4:36:39:0a:1b:2c", "02 87 0C B3 08 5B 1A 71 00 0D 0A")]
        public void KeyedCommand_CarriesTheAddressKeyAndNoChecksum(int type, string address, string frame)
        {
            var buffer = type switch
            {
                0x84 => _command.Get0x84Command(address),
                0x85 => _command.Get0x85Command(address),
                0x86 => _command.Get0x86Command(address),
                _ => _command.Get0x87Command(address),
            };

            Assert.Equal(Hex(frame), buffer.GetBytes());
        }

        [Theory]
        [InlineData(0x10, 5)]
        [InlineData(0x80, 7)]
        [InlineData(0x81, 0)]
        [InlineData(0x84, 5)]
        public void DataOfOtherThanSixBytes_IsRefused(int type, int length)
        {
            var data = new byte[length];
            Action build = type switch
            {
                0x10 => () => _command.Get0x10Command(data),
                0x80 => () => _command.Get0x80Command(data),
                0x81 => () => _command.Get0x81Command(data),
                _ => () => _command.Get0x84Command(data),
            };

            Assert.Throws<ArrayLengthNotMatchException>(build);
        }

        internal static byte[] Hex(string text)
        {
            return Convert.FromHexString(text.Replace(" ", ""));
        }
    }
}
