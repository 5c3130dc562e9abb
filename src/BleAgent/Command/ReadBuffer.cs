using System;

namespace BleAgent.Command
{
    public class ReadBuffer : BufferBase
    {
        public ReadBuffer(byte[] buf) : base(buf)
        {
        }

        /**
         * @return The byte at the current index, an 8 bit unsigned integer
         * 
         */
        public byte ReadByte()
        {
            // Advances the read index by one, so successive calls walk the buffer in order.
            byte b = m_buf[m_index];
            AddOneIndex();
            return b;
        }

        /**
         * There is not an matching boolean type when the byte length in this buffer is 1
         * So use the method to get a boolean value
         * @return true when the byte is not 0
         * 
         */
        public bool ReadBoolNot0()
        {
            Int32 i = m_buf[m_index];
            AddOneIndex();
            return i == 0 ? false : true;
        }

        public byte[] ReadBytes(int scope)
        {
            byte[] bytes = new byte[scope];
            Array.Copy(m_buf, m_index, bytes, 0, scope);
            AddIndex(scope);
            return bytes;
        }

        /// <summary>
        /// Unlike ReadByte, the Force readers take an absolute position and leave the read index
        /// unchanged.
        /// </summary>
        public byte ReadByteForce(int index)
        {
            return ReadBytesForce(index, 1)[0];
        }

        public byte[] ReadBytesForce(int startIndex, int scope)
        {
            byte[] bytes = new byte[scope];
            Array.Copy(m_buf, startIndex, bytes, 0, scope);
            return bytes;
        }

        public int ReadInt()
        {
            return ReadByte();
        }

        /// <summary>
        /// Little-endian: bytes {0x34, 0x12} give 0x34 + 0x12 * 256 = 4660.
        /// </summary>
        public int ReadBytes2Int(int scope)
        {
            byte[] bytes = ReadBytes(scope);
            double result = 0;
            for (int i = 0; i < bytes.Length; i++)
            {
                result += bytes[i] * (Math.Pow(256, i));
            }
            return (int)result;
        }
    }
}
