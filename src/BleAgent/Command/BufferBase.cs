/*
 * Holds a byte array and a cursor index that derived read and write buffers advance as they
 * consume or fill bytes, and renders the bytes as hex for logging. The array passed to the first
 * constructor is stored by reference, so the caller's array and the buffer share the same
 * contents. The size constructor allocates a zeroed array. The index-moving helpers are protected,
 * so only subclasses move the cursor during reads and writes, while callers can read, set or reset
 * it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using nexus.core;

namespace BleAgent.Command
{
    public class BufferBase
    {
        /// <summary>
        /// Backing array; it is null when the array constructor receives null, a case GetByte,
        /// GetSize, CustomToString and ToString check for.
        /// </summary>
        protected byte[] m_buf;

        /// <summary>
        /// Cursor for sequential access; it starts at 0 and moves only through the helpers and
        /// setters below.
        /// </summary>
        protected int m_index;

        public BufferBase(byte[] buf)
        {
            m_buf = buf;
            m_index = 0;
        }

        public BufferBase(int size)
        {
            m_buf = new byte[size];
            m_index = 0;
        }
        /**
         * @param index:The index of returned byte
         * @return The byte in a specified index
         */
        public byte GetByte(int index)
        {
            // An index at or past the end, or a null array, yields 0 instead of throwing, so a
            // result of 0 cannot tell a real zero byte from a miss.
            if (m_buf != null && index < m_buf.Length)
            {
                return m_buf[index];
            }
            return 0;
        }

        /**
		 * @return The Byte Array
         * 
		 */
        public byte[] GetBytes()
        {
            // Returns the backing array itself, not a copy, so callers can see and change every
            // byte, including those beyond the current index.
            return m_buf;
        }

        public int GetSize()
        {
            if (m_buf != null)
            {
                return m_buf.Length;
            }
            return 0;
        }

        protected void AddOneIndex()
        {
            m_index++;
        }

        protected void AddIndex(int count)
        {
            m_index += count;
        }

        public int GetIndex()
        {
            return m_index;
        }

        public void SetIndex(int index)
        {
            m_index = index;
        }

        public void ResetIndex()
        {
            m_index = 0;
        }


        /**
		 * @return Print the byte array
         * 
		 */
        public string PrintByteArray()
        {
            StringBuilder sb = new StringBuilder("{");
            foreach (byte element in m_buf)
            {
                sb.Append(string.Format("0x{0},", element.ToString("X2")));
            }

            // Strips the trailing comma only when a byte was appended: for an empty array the
            // builder holds just "{" (length 1), and removing that would lose the brace. Example:
            // {0x0A,0xFF} gives "{0x0A,0xFF}".
            if (sb.Length >= 2)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            sb.Append("}");
            return sb.ToString();
        }

        public string PrintByteArraySimple()
        {
            StringBuilder sb = new StringBuilder("");
            foreach (byte element in m_buf)
            {
                sb.Append(string.Format("0x{0},", element.ToString("X2")));
            }

            // An empty array leaves an empty builder, so removal is skipped and "" is returned; a
            // single byte 0x05 builds "0x05," and is trimmed to "0x05".
            if (sb.Length >= 2)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }

        // 自定义Log信息格式:[长度,{字节数组}]
        public string CustomToString()
        {
            if (m_buf == null)
            {
                return "Byte array is null!";
            }
            // The length is padded to width 2, so a 3-byte array starts "Length: 3,".
            return string.Format("Length:{0,2},{1}", m_buf?.Length, PrintByteArray());
        }

        public override string ToString()
        {
            if (m_buf == null)
            {
                return "Byte array is null!";
            }
            return string.Format("The current index is:{0,2},total length of data is:{1,2},the data is:{2}", m_index, m_buf.Length, PrintByteArray());
        }
    }
}
