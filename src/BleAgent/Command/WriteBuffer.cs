using System;
using System.Text;

namespace BleAgent.Command
{
    public class WriteBuffer : BufferBase
    {
        public WriteBuffer(int paramInt) : base(paramInt)
        {
        }

        public void WriteByte(byte paramByte)
        {
            m_buf[m_index] = paramByte;
            AddOneIndex();
        }

        public void WriteInt(int paramInt) {
            WriteByte((byte)((paramInt) & 0xFF));
        }

        public void WriteInt(int paramInt, int byteScopes)
        {
            byte[] eachByte = new byte[byteScopes];
            for (int i = 0; i < byteScopes; i++)
            {
                if (i == 0)
                {
                    eachByte[i] = (byte)((paramInt) & 0xFF);
                    continue;
                }
                byte pow = (byte)((int)(paramInt / (Math.Pow(256, i))) & 0xFF);
                eachByte[i] = pow;
            }
            WriteBytes(eachByte);
        }

        public void WriteBytes(byte[] paramBytes)
        {
            int num = paramBytes.Length;
            Array.Copy(paramBytes, 0, m_buf, m_index, num);
            AddIndex(num);
        }


        /**
         * @功能描述 将writeBuffer写入并修改索引
         * 
         * @参数
         * @param writeBuffer
         */
        public void WriteBytes(WriteBuffer writeBuffer)
        {
            if (writeBuffer == null) return;
            WriteBytes(writeBuffer.GetBytes());
        }
    }
}
