/*
 * Reads and writes strings as a UInt16 count of UTF-16 code units, followed by that many
 * little-endian UTF-16 byte pairs.
 */
using System;
using UnityEngine;

namespace telnotia
{
	public class NetString
    {
		public static void ReadString(System.IO.BinaryReader br, ref string str)
        {
            str = "";
            UInt16 len = br.ReadUInt16();

            if (len > 0)
            {
                // A length of 3 reads 6 bytes; the result is cut at the first null and trimmed.
                str = ExtendedTrim(System.Text.Encoding.Unicode.GetString(br.ReadBytes(len * 2)));
            }
        }

        public static void WriteString(System.IO.BinaryWriter bw, string str)
        {
            UInt16 len = (UInt16)str.Length;

            bw.Write(len);

            byte[] bstr = new byte[len * 2];
            System.Text.Encoding.Unicode.GetBytes(str, 0, str.Length, bstr, 0);

            if (len > 0)
            {
                bw.Write(bstr);
            }
        }

        //- c++ trim : https://stackoverflow.com/questions/9010318/does-c-sharp-have-the-c-equivalent-of-trim-r-0
        public static string ExtendedTrim(String source)
        {
            String result = source;
            Int32  firstLine = source.IndexOf('\0');
            if (firstLine > -1)
                result = source.Substring(0, firstLine + 1);
            return result.TrimEnd('\0').Trim();
        }
    }
}
