/*
 * Static helpers that test one bit of a byte and convert in both directions between
 * comma-separated hex text and byte arrays. Each method works only on its arguments and keeps no
 * state.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using nexus.core;

namespace BleAgent.Command
{
    public class ByteUtils
    {
        /**
         * @param targetByte:the Target Byte
         * @param index:the Target index in targetByte
         * @return the boolean value 
         * 
         */
        public static Boolean GetspecifyBit(Byte targetByte, int index)
        {
            // Bit 0 is the least significant bit; an index outside 0..7 answers false instead of
            // throwing.
            if (index < 0 || index > 7)
            {
                return false;
            }
            Byte pows = (byte)Math.Pow(2, index);
            // Example: 0x05 with index 2 gives mask 0x04, and 0x05 & 0x04 = 0x04, so true; index 1
            // gives 0x00, so false.
            return ((byte)(targetByte & pows)).Equals(pows);
        }

        /**
         * Convert String to Byte Array
         * example: "FF,03,46,4d,11" ---> {FF,03,46,4d,11}
         * @param commandStr:as is
         * @return :as is
         * 
         */
        public static byte[] ConvertStr2ByteArray(String commandStr)
        {
            // Lowercasing first lets the "0x" removal also catch "0X". Example: "FF, 0x03,4D"
            // becomes "ff,03,4d". A null string throws NullReferenceException here.
            commandStr = commandStr.ToLower().Replace(" ", "").Replace("0x", "");  //去除字符串中的空格、大写转小写
            List<string> commandArray = commandStr.Split(',').ToList<string>();//转换为字符列表
            List<byte> finalByte = new List<byte>();//Convert to Byte List
            foreach (String s in commandArray)
            {
                // Empty pieces, such as those left by a trailing comma or ",,", are skipped rather
                // than turned into bytes.
                if (StringUtils.IsNullOrEmpty(s))
                {
                    continue;
                }
                int decNum = 255;
                try
                {
                    decNum = Convert.ToInt32(s, 16);
                }
                catch (OverflowException)
                {
                    Console.WriteLine("{0} is outside the range of the Int32 type.", s);
                    // Both handlers log the bad piece and rethrow, so one invalid entry aborts the
                    // whole conversion and no partial array is returned.
                    throw;
                }
                catch (FormatException)
                {
                    Console.WriteLine("The {0} value '{1}' is not in a recognizable format.", s.GetType().Name, s);
                    throw;
                }
                // Only the low 8 bits are kept, so "1ff" becomes 0xFF without an error.
                finalByte.Add((byte)(decNum & 0xFF));
            }
            return finalByte.ToArray();
        }

        public static String GetHexBinString(byte[] bs, String re)
        {
            String str = "";
            for (int i = 0; i < bs.Length; i++)
            {
                // The separator goes only between bytes: {0x0A,0xFF} with "-" gives "0A-FF", and
                // an empty array gives "".
                if (i == bs.Length - 1)
                    str += String.Format("{0:X2}", bs[i]);
                else
                    str = str + String.Format("{0:X2}", bs[i]) + re;
            }
            return str;
        }
    }
}
