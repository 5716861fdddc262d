/*
 * Converts between byte arrays and text of space-separated two-digit uppercase hex values.
 */
using System;

namespace ValleTor.PCGauger.Source.Communication
{
    class HexCon
    {
        public static string ByteToString(byte[] InBytes)
        {
            string StringOut = "";
            foreach (byte InByte in InBytes)
            {
                // Each byte is followed by a space, so { 0x0A, 0xFF } becomes "0A FF ".
                StringOut += String.Format("{0:X2} ", InByte);
            }
            return StringOut;
        }
        public static byte[] StringToByte(string InString)
        {
            string[] ByteStrings;
            ByteStrings = InString.Split(" ".ToCharArray());

            // The text must end with a space: "0A FF " splits into three parts, the last one
            // empty, which gives two bytes. Without the trailing space, the last value is not
            // read.
            byte[] ByteOut = new byte[ByteStrings.Length - 1];

            for (int i = 0; i < ByteStrings.Length - 1; i++)
            {
                ByteOut[i] = Convert.ToByte(("0x" + ByteStrings[i]), 16);
            }
            return ByteOut;
        }
    }
}
