/*
 * Reads values one after another from a byte array, keeping a read offset that each getter
 * advances by the size it consumes. Numbers are decoded with BitConverter, so they follow the
 * platform's byte order. Strings are a 2-byte length followed by that many bytes of UTF-16
 * (Encoding.Unicode). Values must be read in the same order and with the same types they were
 * written, and Reset rewinds to the start.
 */
using System;
using System.Text;

namespace Vallara
{
    public class BytesDataConverter
    {
        private byte[] m_bytes;
        /// <summary>
        /// Index of the next unread byte; it reaches m_length once all bytes are read.
        /// </summary>
        private int m_offset;
        private int m_length;

        public BytesDataConverter(byte[] bytes)
        {
            m_bytes = bytes;
            m_offset = 0;
            // The length is fixed here; a null array throws NullReferenceException.
            m_length = m_bytes.Length;
        }

        /// <summary>
        /// 読み込み位置を先頭に戻す
        /// </summary>
        public void Reset()
        {
            m_offset = 0;
        }

        /// <summary>
        /// 読み込み位置が終端まできているかどうかを返す
        /// </summary>
        /// <returns>終端にきているかどうか</returns>
        public bool IsEnd()
        {
            // True at once for an empty array.
            if (m_offset >= m_length)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 1byte データの取得
        /// </summary>
        /// <returns>取得したデータ</returns>
        public byte GetByte()
        {
            // Bounds are checked before reading, so a failed read throws
            // ArgumentOutOfRangeException and leaves the offset unchanged.
            if (m_offset + 1 > m_length)
            {
                throw new ArgumentOutOfRangeException();
            }
            return m_bytes[m_offset++];
        }

        /// <summary>
        /// 2byte データの取得
        /// </summary>
        /// <returns>取得したデータ</returns>
        public short GetShort()
        {
            if (m_offset + 2 > m_length)
            {
                throw new ArgumentOutOfRangeException();
            }
            short result = BitConverter.ToInt16(m_bytes, m_offset);
            m_offset += 2;
            return result;
        }

        /// <summary>
        /// 4byte データの取得
        /// </summary>
        /// <returns>取得したデータ</returns>
        public int GetInt()
        {
            if (m_offset + 4 > m_length)
            {
                // With 8 bytes and offset 6, 6 + 4 > 8 throws; at offset 4 it reads bytes 4 to 7
                // and leaves the offset at 8.
                throw new ArgumentOutOfRangeException();
            }
            int result = BitConverter.ToInt32(m_bytes, m_offset);
            m_offset += 4;
            return result;
        }

        /// <summary>
        /// 2byte データの取得
        /// </summary>
        /// <returns>取得したデータ</returns>
        public ushort GetUShort()
        {
            if (m_offset + 2 > m_length)
            {
                throw new ArgumentOutOfRangeException();
            }
            ushort result = BitConverter.ToUInt16(m_bytes, m_offset);
            m_offset += 2;
            return result;
        }

        /// <summary>
        /// 4byte 無符号 データの取得
        /// </summary>
        /// <returns>取得したデータ</returns>
        public uint GetUInt()
        {
            if (m_offset + 4 > m_length)
            {
                throw new ArgumentOutOfRangeException();
            }
            uint result = BitConverter.ToUInt32(m_bytes, m_offset);
            m_offset += 4;
            return result;
        }

        /// <summary>
        /// 4byte  データの取得
        /// </summary>
        /// <returns>取得したデータ</returns>
        public float GetFloat()
        {
            if (m_offset + 4 > m_length)
            {
                throw new ArgumentOutOfRangeException();
            }
            float result = BitConverter.ToSingle(m_bytes, m_offset);
            m_offset += 4;
            return result;
        }

        public string GetString()
        {
            // The prefix counts bytes, not characters: "AB" in UTF-16 takes 4 bytes, so its prefix
            // is 4.
            int length = BitConverter.ToUInt16(m_bytes, m_offset);
            m_offset += 2;

            if (m_offset + length > m_length)
            {
                throw new ArgumentOutOfRangeException();
            }

            byte[] data = new byte[length];
            // Copies the body byte by byte, leaving the offset just past the string.
            for (int i = 0; i < length; i++)
            {
                data[i] = m_bytes[m_offset++];
            }
            return Encoding.Unicode.GetString(data);
        }
    }
}
