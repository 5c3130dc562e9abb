/*
 * Builds 11-byte lock command frames: header 0x02, a type byte, six data bytes, one check byte,
 * and the 0x0D 0x0A terminator. The 0x10 to 0x83 builders fill the check byte with an additive
 * checksum from GetCheckSum. The 0x84 to 0x87 builders share Get0x84_7Command, which writes 0x00
 * there and takes six data bytes derived from an MD5 of an address string. Each parameterless
 * overload supplies fixed default data. Each call returns a new WriteBuffer whose index ends at 11
 * for six data bytes.
 */
using BleAgent.Command.Exceptions;
using System;

namespace BleAgent.Command.WriteCommand
{
    public class WriteCommand : WriteCommandBase
    {
        /**
         * 指令: 0x02 0x10 dataBytes checkSum 0x0D 0x0A
         * @param dataBytes
         * @return WriteBuffer TalberelCmd
         */
        public WriteBuffer Get0x10Command(byte[] dataBytes)
        {
            // Six data bytes are exactly what lets header, type, data, checksum and terminator
            // fill the 11-byte buffer.
            if (dataBytes.Length != 6)
            {
                throw new ArrayLengthNotMatchException("The Length of Byte Array Must be 6 !");
            }
            WriteBuffer writeBuffer = new WriteBuffer(11);
            writeBuffer.WriteByte(COMMAND_HEADER_0X02);

            writeBuffer.WriteByte(TYPE_GET_DATA_0X10);
            writeBuffer.WriteBytes(dataBytes);

            // The checksum covers header, type and data but not the terminator; for the default
            // {1,2,3,4,5,6}: 21 + 0x02 + 0x10 = 39 = 0x27.
            writeBuffer.WriteByte(GetCheckSum(COMMAND_HEADER_0X02, TYPE_GET_DATA_0X10, dataBytes));
            writeBuffer.WriteBytes(COMMAND_END);
            return writeBuffer;
        }

        public WriteBuffer Get0x10Command()
        {
            return Get0x10Command(new byte[] { 1, 2, 3, 4, 5, 6 });
        }


        /**
        * 指令: 0x02 0x80 passwordBytes checkSum 0x0D 0x0A
        * @param password
        * @return WriteBuffer TalberelCmd
        */
        public WriteBuffer Get0x80Command(byte[] password)
        {
            if (password.Length != 6)
            {
                throw new ArrayLengthNotMatchException("The Length of Byte Array Must be 6 !");
            }
            WriteBuffer writeBuffer = new WriteBuffer(11);
            writeBuffer.WriteByte(COMMAND_HEADER_0X02);

            writeBuffer.WriteByte(TYPE_SET_PSW_0X80);
            writeBuffer.WriteBytes(password);

            writeBuffer.WriteByte(GetCheckSum(COMMAND_HEADER_0X02, TYPE_SET_PSW_0X80, password));

            writeBuffer.WriteBytes(COMMAND_END);
            return writeBuffer;
        }

        public WriteBuffer Get0x80Command()
        {
            // The default is six zero bytes, so the checksum is just 0x02 + 0x80 = 0x82.
            return Get0x80Command(new byte[6]);
        }

        /**
        * 指令: 0x02 0x81 passwordBytes checkSum 0x0D 0x0A
        * @param password
        * @return WriteBuffer TalberelCmd
        */
        public WriteBuffer Get0x81Command(byte[] password)
        {
            if (password.Length != 6)
            {
                throw new ArrayLengthNotMatchException("The Length of Byte Array Must be 6 !");
            }
            WriteBuffer writeBuffer = new WriteBuffer(11);
            writeBuffer.WriteByte(COMMAND_HEADER_0X02);

            writeBuffer.WriteByte(TYPE_UNLOCK_0X81);
            writeBuffer.WriteBytes(password);

            writeBuffer.WriteByte(GetCheckSum(COMMAND_HEADER_0X02, TYPE_UNLOCK_0X81, password));

            writeBuffer.WriteBytes(COMMAND_END);
            return writeBuffer;
        }

        public WriteBuffer Get0x81Command()
        {
            // With six zero bytes the checksum is 0x02 + 0x81 = 0x83.
            return Get0x81Command(new byte[6]);
        }

        /**
        * 指令: 0x02 0x82 commandBytes checkSum 0x0D 0x0A
        * @param command
        * @return WriteBuffer TalberelCmd
        */
        public WriteBuffer Get0x82Command(byte[] command)
        {
            // Unlike the 0x10, 0x80 and 0x81 builders, this one does not check the length: six
            // bytes fill the frame exactly, a longer array makes the copy into the 11-byte buffer
            // throw, and a shorter one writes the checksum and terminator earlier, leaving zero
            // bytes after them.
            WriteBuffer writeBuffer = new WriteBuffer(11);
            writeBuffer.WriteByte(COMMAND_HEADER_0X02);

            writeBuffer.WriteByte(TYPE_LOCK_0X82);
            writeBuffer.WriteBytes(command);

            writeBuffer.WriteByte(GetCheckSum(COMMAND_HEADER_0X02, TYPE_LOCK_0X82, command));

            writeBuffer.WriteBytes(COMMAND_END);
            return writeBuffer;
        }

        public WriteBuffer Get0x82Command()
        {
            // Default data {0x01,0,0,0,0,0} gives checksum 0x02 + 0x82 + 0x01 = 0x85.
            return Get0x82Command(new byte[] { 0x01, 0x00, 0x00, 0x00, 0x00, 0x00 });
        }


        /**
        * 指令: 0x02 0x83 idNumber checkSum 0x0D 0x0A
        * @param idNumber
        * @return WriteBuffer TalberelCmd
        */
        public WriteBuffer Get0x83Command(byte[] idNumber)
        {
            // Same frame layout as 0x82, and it also does not check the length.
            WriteBuffer writeBuffer = new WriteBuffer(11);
            writeBuffer.WriteByte(COMMAND_HEADER_0X02);

            writeBuffer.WriteByte(TYPE_SET_ID_0X83);
            writeBuffer.WriteBytes(idNumber);

            writeBuffer.WriteByte(GetCheckSum(COMMAND_HEADER_0X02, TYPE_SET_ID_0X83, idNumber));

            writeBuffer.WriteBytes(COMMAND_END);
            return writeBuffer;
        }

        public WriteBuffer Get0x83Command()
        {
            // Default {1,2,3,4,5,6} gives checksum 21 + 0x02 + 0x83 = 154 = 0x9A.
            return Get0x83Command(new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06 });
        }

        /**
        * 指令: 0x02 type md5Address 0x00 0x0D 0x0A
        * @param md5Address
        * @param type
        * @return WriteBuffer TalberelCmd
        */
        public WriteBuffer Get0x84_7Command(byte[] md5Address, byte type)
        {
            if (md5Address.Length != 6)
            {
                throw new ArrayLengthNotMatchException("The Length of Byte Array Must be 6 !");
            }
            WriteBuffer writeBuffer = new WriteBuffer(11);
            writeBuffer.WriteByte(COMMAND_HEADER_0X02);

            // The caller's type byte is written as given; the wrappers below pass 0x84 to 0x87,
            // but any value is accepted.
            writeBuffer.WriteByte(type);
            writeBuffer.WriteBytes(md5Address);
            writeBuffer.WriteByte(0x00);  // 为了和客户端保持一致，追加一个{0x00}

            writeBuffer.WriteBytes(COMMAND_END);
            return writeBuffer;
        }

        // 获得 0x84/85/86/87  (Heart/DFU/Notify/Firmware_id) 指令
        public WriteBuffer Get0x84_7Command(string addressStr, byte type)
        {
            // Hashes the address with the fixed key prefix and keeps six bytes of the digest, so
            // the same address always yields the same data bytes.
            return Get0x84_7Command(GetMD5Bytes(addressStr), type);
        }

        // 获得 0x84 (Heart) 指令
        public WriteBuffer Get0x84Command(byte[] md5Address)
        {
            return Get0x84_7Command(md5Address, TYPE_CONFIRM_0X84);
        }

        // 获得 0x84 (Heart) 指令
        public WriteBuffer Get0x84Command(string addressStr)
        {
            // The string overloads hash first and then call their byte-array counterparts, so the
            // six-byte check in Get0x84_7Command still applies.
            return Get0x84Command(GetMD5Bytes(addressStr));
        }

        //获得 0x85 (DFU) 指令
        public WriteBuffer Get0x85Command(byte[] md5Address)
        {
            return Get0x84_7Command(md5Address, TYPE_DFU_0X85);
        }

        //获得 0x85 (DFU) 指令
        public WriteBuffer Get0x85Command(string addressStr)
        {
            return Get0x85Command(GetMD5Bytes(addressStr));
        }

        //获得 0x86 (Notify Unknown) 指令
        public WriteBuffer Get0x86Command(byte[] md5Address)
        {
            return Get0x84_7Command(md5Address, TYPE_NOTIFY_0X86);
        }

        //获得 0x86 (Notify Unknown) 指令
        public WriteBuffer Get0x86Command(string addressStr)
        {
            return Get0x86Command(GetMD5Bytes(addressStr));
        }

        //获得 0x87 (Firmware_id Unknown) 指令
        public WriteBuffer Get0x87Command(byte[] md5Address)
        {
            return Get0x84_7Command(md5Address, TYPE_FIRMWARE_ID_0X87);
        }

        //获得 0x87 (Firmware_id Unknown) 指令
        public WriteBuffer Get0x87Command(string addressStr)
        {
            return Get0x87Command(GetMD5Bytes(addressStr));
        }
    }
}
