/*
 * Byte conversions for strings: hex pairs to bytes and back, and one-byte-per-char mappings
 * between chars and bytes.
 */
using System;
using System.Security.Cryptography;

namespace GalsaRio.Common.Crypt
{
    public class StringUtils
    {
        /// <summary>
        /// Reads two hex digits per byte, so "0AFF" gives {0x0A, 0xFF}. An odd length makes the
        /// last pair read past the end and throw IndexOutOfRangeException.
        /// </summary>
        public static byte[] HexStringToByte(string StringToConvert)
        {
            char[] arr = StringToConvert.ToCharArray();
            byte[] buff = new byte[arr.Length / 2];
            int i = 0;
            for (int j = 0; i < arr.Length; ++j)
            {
                buff[j] = Convert.ToByte(arr[i].ToString() + arr[i + 1], 16);
                i = i + 2;
            }
            return buff;
        }
        /// <summary>
        /// Each char becomes its code as a byte; Convert.ToByte throws OverflowException for any
        /// char above 255.
        /// </summary>
        public static byte[] StringToByte(string StringToConvert)
        {
            char[] arr = StringToConvert.ToCharArray();
            byte[] buff = new byte[arr.Length];
            for (int i = 0; i < arr.Length; ++i)
            {
                buff[i] = Convert.ToByte(arr[i]);
            }
            return buff;
        }
        /// <summary>
        /// Pads with zero bytes up to length; a string longer than length throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static byte[] StringToByte(string StringToConvert, int length)
        {
            char[] arr = StringToConvert.ToCharArray();
            byte[] buff = new byte[length];
            for (int i = 0; i < arr.Length; ++i)
            {
                buff[i] = Convert.ToByte(arr[i]);
            }
            return buff;
        }
        /// <summary>
        /// Reads the stream one byte at a time until ReadByte returns -1, mapping each byte to the
        /// char with the same code.
        /// </summary>
        public static string ByteToString(CryptoStream buff)
        {
            string strOut = "", tmp;
            int i = 0;
            do
            {
                i = buff.ReadByte();
                if (i != -1)
                {
                    tmp = ((char)i).ToString();
                    strOut += tmp;
                }
            } while (i != -1);
            return strOut;
        }
        public static string ByteToString(byte[] buff)
        {
            string strOut = "", tmp;
            for (int i = 0; i < buff.Length; i++)
            {
                tmp = ((char)buff[i]).ToString();
                strOut += tmp;
            }
            return strOut;
        }
        /// <summary>
        /// Writes two uppercase hex digits per byte, so {0x0A, 0xFF} gives "0AFF", the inverse of
        /// HexStringToByte.
        /// </summary>
        public static string ByteToHexString (byte[] buff)
        {
            string strOut = "";
            for (int i = 0; i < buff.Length; i++)
            {
                strOut += buff[i].ToString("X2");
            }
            return strOut;
        }
    }
}
