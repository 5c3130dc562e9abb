/*
 * Fills a fixed-size array sequentially and advances the inherited cursor after each write;
 * WriteCommand builds its outgoing frames with it. A write past the allocated size throws from the
 * array access or from Array.Copy, so the size must cover every byte written.
 */
using System;
using System.Text;

namespace BleAgent.Command
{
    public class WriteBuffer : BufferBase
    {
        public WriteBuffer(int size) : base(size)
        {
        }

        public void WriteByte(byte value)
        {
            m_buf[m_index] = value;
            AddOneIndex();
        }

        public void WriteInt(int value) {
            // Keeps only the low byte: 0x1234 writes 0x34.
            WriteByte((byte)((value) & 0xFF));
        }

        public void WriteInt(int value, int byteScopes)
        {
            byte[] eachByte = new byte[byteScopes];
            for (int i = 0; i < byteScopes; i++)
            {
                if (i == 0)
                {
                    eachByte[i] = (byte)((value) & 0xFF);
                    continue;
                }
                // Little-endian: byte i is value / 256^i masked to 8 bits, so 0x1234 with 2 bytes
                // writes {0x34, 0x12}.
                eachByte[i] = (byte)((int)(value / (Math.Pow(256, i))) & 0xFF);
            }
            WriteBytes(eachByte);
        }

        public void WriteBytes(byte[] bytes)
        {
            int num = bytes.Length;
            Array.Copy(bytes, 0, m_buf, m_index, num);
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
            // Copies the other buffer's entire array, not just the bytes up to its index.
            WriteBytes(writeBuffer.GetBytes());
        }
    }
}
