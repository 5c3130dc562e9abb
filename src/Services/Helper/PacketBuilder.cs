/*
 * Builds the hex-string packets sent to a device: a two-byte parameter id, a one-byte data length
 * and the data, each byte written as two uppercase hex digits. BuildPackage turns each extra
 * argument into hex through the StringPacketExtensions helpers. Strings carry their own two-byte
 * big-endian length before their UTF-8 bytes.
 */
using System;
using System.Text;
using ApplicationModels.Enums;


namespace Services.Helper
{
    public class PacketBuilder
    {
        // used for protocol format - Command, length, data and Crc16

        public bool UseCrc16 { get; set; }

        public PacketBuilder(bool useCrc16 = false)
        {
            UseCrc16 = useCrc16;
        }




        public string BuildPackage(XlinkParameter paramId,params object[] parameters)
        {

            // The id is cast to ushort, so it takes two bytes, low byte first: an id of 0x0123
            // becomes "2301".
            var packageId10Bit = ((ushort)paramId).ToHex();
            var packageData = string.Empty;


            // Only uint, int, ushort, string and byte are accepted. Any other type throws
            // NotImplementedException, and a null argument throws NullReferenceException from
            // param.GetType().
            foreach (var param in parameters)
            {
                switch (param)
                {

                    case uint u:
                        packageData += u.ToHex();
                        break;
                    case int i:
                        packageData += i.ToHex();
                        break;
                    case ushort u:
                        packageData += u.ToHex();
                        break;
                    case string s:
                        packageData += HandleParamString(s);
                        break;
                    case byte b:
                        packageData += b.ToHex();
                        break;

                    default:
                        throw new NotImplementedException($"PacketBuilder.BuildPackage {param.GetType()} is not yet implemented");

                }


            }

            // Each byte is two hex characters, so halving gives the byte count; the cast to byte
            // wraps above 255. Example: one int adds 8 characters, which gives length 4, written
            // "04".
            var dataLength = ((byte)(packageData.Length/2)).ToHex();

            var package = packageId10Bit + dataLength + packageData;

            if (UseCrc16) package += "crcstuff";


            return package;
        
        }


        private string HandleParamString(string str)
        {
            var strBytes = Encoding.UTF8.GetBytes(str);

            // The 233 limit counts UTF-8 bytes, not characters, so multi-byte characters reach it
            // sooner.
            if (strBytes.Length > 233) throw new ArgumentOutOfRangeException("Argument are too big for package");


            // Example: "Hi" gives the length "0002" followed by the bytes "4869".
            return strBytes.Length.ToHexBigEndian() + BitConverter.ToString(strBytes).Replace("-","");
        }


    }


    public static class StringPacketExtensions
    {
        public static string ToHex(this XlinkParameter paramId)
        {
            // Casts to byte, so only the low 8 bits of the id appear here, whereas BuildPackage
            // writes two bytes.
            return ((byte) paramId ).ToHex();
        }
        public static string ToHex(this uint value)
        {
            // BitConverter follows the machine's byte order, which is little-endian on common
            // hardware, so 1 becomes "01000000".
            byte[] data = BitConverter.GetBytes(value);
            return BitConverter.ToString(data).Replace("-", "");
        }

        public static string ToHex(this int value)
        {
            byte[] data = BitConverter.GetBytes(value);
            return BitConverter.ToString(data).Replace("-", "");
        }

        public static string ToHex(this ushort value)
        {
            // Low byte first: 0x1234 becomes "3412".
            var low = (byte)(value);
            var high = (byte)(value >> 8);

            return low.ToHex() + high.ToHex();
        }
        public static string ToHexBigEndian(this ushort value)
        {
            var low = (byte)(value);
            var high = (byte)(value >> 8);

            return high.ToHex() + low.ToHex();
        }
        public static string ToHexBigEndian(this int value)
        {
            // Only the low 16 bits are kept.
            return ((ushort)value).ToHexBigEndian();
        }


        public static string ToHex(this byte value)
        {
            // A single byte gives exactly two uppercase hex digits; 10 becomes "0A".
            return BitConverter.ToString((new[] { value }));
        }
    }
}
