/*
 * Supplies the frame constants, additive checksums and address hashing that the command builders
 * inherit. Checksums add bytes modulo 256. The address hash is MD5 over a fixed key followed by
 * the normalized address, and GetMD5Bytes turns the tail of that hash into data bytes.
 */
using nexus.core;
using nexus.core.text;
using System;
using System.Security.Cryptography;
using System.Text;

namespace BleAgent.Command.WriteCommand
{
    /** Write Class应实现的接口
     * 
     */
    public class WriteCommandBase
    {
        /// <summary>
        /// Prefixed to every address before hashing, so changing it changes every derived 0x84 to
        /// 0x87 data block.
        /// </summary>
        private const String GLB_CONFLICT_ID = "PRODUCT_SECRET_KEY_PLACEHOLDER";//全局冲突ID
        public readonly byte COMMAND_HEADER_0X02 = 0x02;//锁体操作指令头
        public readonly byte[] COMMAND_END = new byte[] { 0x0D, 0x0A };//锁体操作指令尾

        public readonly byte TYPE_GET_DATA_0X10 = 0x10;//读取配置数据

        public readonly byte TYPE_SET_PSW_0X80 = 0x80;//设置密码

        public readonly byte TYPE_UNLOCK_0X81 = 0x81;//解锁指令
        public readonly byte TYPE_LOCK_0X82 = 0x82;//加锁指令
        public readonly byte TYPE_SET_ID_0X83 = 0x83;//添加锁体
        public readonly byte TYPE_CONFIRM_0X84 = 0x84;//指令确认/心跳包
        public readonly byte TYPE_DFU_0X85 = 0x85;//DFU更新/鉴权指令
        public readonly byte TYPE_NOTIFY_0X86 = 0x86;//EN指令
        public readonly byte TYPE_FIRMWARE_ID_0X87 = 0x87;//固件id返回


        /**
		 * @功能描述 Get the CheckSum
         * 
		 * @参数 header:Command Header
		 * @参数 type:The identifier of specified command
		 * 	writeBuffer:The Datas doesn't contain the command End Bytes
		 */
        public byte GetCheckSum(byte header, byte type, WriteBuffer writeBuffer)
        {
            byte checkSum = 0x0;
            // Adds every byte of the buffer except the last one, reading the whole array
            // regardless of the buffer's index.
            for (int j = 0; j < writeBuffer.GetSize() - 1; j++)
            {
                checkSum += writeBuffer.GetByte(j);
            }
            // Addition wraps modulo 256: data summing to 0xFF with header 0x02 and type 0x10 gives
            // 0x111, which truncates to 0x11.
            return (byte)(checkSum + header + type);
        }

        public byte GetCheckSum(byte header, byte type, byte[] dataBytes)
        {
            byte checkSum = 0x0;
            for (int j = 0; j < dataBytes.Length; j++)
            {
                checkSum += dataBytes[j];
            }
            return (byte)(checkSum + header + type);
        }

        public byte GetCheckSum(byte header, byte type, byte dataByte)
        {
            return (byte)(dataByte + header + type);
        }

        // MD5 method copy from 
        // https://docs.microsoft.com/en-us/dotnet/api/system.security.cryptography.md5?redirectedfrom=MSDN&view=netframework-4.7.2
        private string GetMd5Hash(MD5 md5Hash, string input)
        {
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                // Each byte becomes two lowercase hex digits, so the 16-byte digest becomes 32
                // characters.
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        // addressStr 是ABC:::::C3 格式的
        protected byte[] GetMD5Bytes(string addressStr)
        {
            string addressMDstr = GetMD5Str(addressStr, GLB_CONFLICT_ID);
            //由于底层对16进制的数据不识别，所以这里通过编码转换只获取地址的后6位进行转换处理
            string md5Tail = addressMDstr.Substring(addressMDstr.Length - 12, 12);
            return EncodingUtils.DecodeAsBase16(md5Tail);
        }

        public string GetMD5Str(string addressStr, string productSecretKey = GLB_CONFLICT_ID)
        {
            // Normalizing makes "ab:cd" and "AB:CD" both become "ABCD", so they hash the same.
            addressStr = addressStr.ToUpper();//转大写
            addressStr = addressStr.Replace(":", "");//去掉冒号”：“
            //拼接字符串
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(productSecretKey);
            stringBuilder.Append(addressStr);
            // The key comes first and the address second, and the joined string is hashed as
            // UTF-8.
            return GetMd5Hash(MD5.Create(), stringBuilder.ToString());
        }
    }
}
