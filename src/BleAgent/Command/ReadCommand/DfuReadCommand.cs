/*
 * Parses a three-byte DFU reply held in a ReadBuffer into a log label with status text, or into an
 * exception. DataProcess reads the bytes in order from the buffer's current index: the 0x10
 * opcode, a sub-operation code mapped to a label, and a status byte handed to GetReceiveResult. A
 * wrong length or opcode is written to the console and gives null. Error statuses throw
 * DfuException. Reading advances the buffer's index, so a second call on the same buffer needs
 * ResetIndex first.
 */
using nexus.core;
using System;
using System.Text;

namespace BleAgent.Command.ReadCommand
{
    public class DfuReadCommand
    {
        // 接收指令标志
        public const byte OpCode = 0x10;

        //指令标识
        public const byte ROC_StartDFU = 0x01;//开始DFU
        public const byte ROC_InitDfuParam = 0x02;//初始化参数
        public const byte ROC_ReceFirmwareImage = 0x03;//接收固件镜像
        public const byte ROC_ValidateFirmware = 0x04;//校验固件

        public ReadBuffer readBuffer;
        /**  Dfu指令实现的接口  **/

        public DfuReadCommand(ReadBuffer readBuffer)
        {
            this.readBuffer = readBuffer;
        }

        /**
         * @功能描述 读取返回的DFU指令，判断是否执行成功
         * 
         * @参数
         * @return 是否执行成功
         */
        public String DataProcess()
        {
            // The check is on the length of the whole array, not on the bytes left after the
            // index, so the three reads below assume the index starts at 0.
            if (readBuffer == null || readBuffer.GetBytes().Length != 3)
            {
                CustomLog("readBuffer is null or Data length in readBuffer  != 3");
                return null;
            }
            if (readBuffer.ReadByte() != OpCode)
            {
                CustomLog("Header must be " + OpCode.ToString("X2"));
                return null;
            }
            // 日志的拼接 + 动作行为的分派
            String resultStr = "[DFU]unknown";
            // An unrecognized sub-operation is not rejected: the label stays "[DFU]unknown" and
            // the status byte is still evaluated.
            switch (readBuffer.ReadByte())
            {
                case ROC_StartDFU:
                    resultStr = "[DFU]ROC_StartDFU";
                    break;
                case ROC_InitDfuParam:
                    resultStr = "[DFU]ROC_InitDfuParam";
                    break;
                case ROC_ReceFirmwareImage:
                    resultStr = "[DFU]ROC_ReceFirmwareImage";
                    break;
                case ROC_ValidateFirmware:
                    resultStr = "[DFU]ROC_ValidateFirmware";
                    break;
                default:
                    break;
            }
            // Example: {0x10,0x03,0x01} returns "[DFU]ROC_ReceFirmwareImage Success".
            byte result = readBuffer.ReadByte();
            return GetReceiveResult(resultStr, result);
        }


        /**
        * @功能描述 获得指令是否执行成功的结果
        * 
        * @参数
        * @param resultStr 日志
        * @param result 操作结果
        * @return 操作结果
        */
        public String GetReceiveResult(String resultStr, byte result)
        {
            switch (result)
            {
                // A status of 0x00 returns the bare label with no outcome text and no exception.
                case 0x00:
                    break;
                case 0x01:
                    resultStr += " Success";
                    break;
                // Every status other than 0x00 and 0x01 throws, with the label and reason in the
                // message, so callers only get a string back for those two.
                case 0x02:
                    resultStr += " Invalid State";
                    throw new Exceptions.DfuException(resultStr);
                case 0x03:
                    resultStr += " Not Supported";
                    throw new Exceptions.DfuException(resultStr);
                case 0x04:
                    resultStr += " Data Size Exceeds Limit";
                    throw new Exceptions.DfuException(resultStr);
                case 0x05:
                    resultStr += " CRC Error";
                    throw new Exceptions.DfuException(resultStr);
                case 0x06:
                    resultStr += " Operation Failed";
                    throw new Exceptions.DfuException(resultStr);
                case 0x07:
                    resultStr += " Unknown DFU Error!";
                    throw new Exceptions.DfuException(resultStr);
                default:
                    resultStr += " Unknown DFU Error!";
                    throw new Exceptions.DfuException(resultStr);
            }
            return resultStr;
        }




        /**
		 * @功能描述 为了操作SDK日志而写的方法  将sdkLog 和 lockLog分离
         * 
		 * @参数 msg
		 */
        public void CustomLog(String msg)
        {
            Console.WriteLine(msg);
        }
    }
}
