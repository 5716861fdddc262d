/*
 * Table-driven CRC-16 with the bit-reversed polynomial 0xA001. The static constructor fills a
 * 256-entry table, and GetCrc16 then needs one lookup per byte, starting from the preCRC seed.
 */
namespace ValleTor.PCGauger.Source.Tools
{
	//crc16 calculation with table lookup
	class CRCTools
	{
		private const ushort MaxCRCTableSize	= 256;
		private const ushort Poly16	= 0xA001;	// CRC16 - Polynom

		private static readonly ushort[] crc16Table;

		static CRCTools()
		{
			crc16Table = new ushort[MaxCRCTableSize];
			for (ushort index = 0; index < MaxCRCTableSize; index++)
			{
				ushort value = index;
				for (short bit = 0; bit < 8; bit++)
				{
					// The mask is all ones only when the low bit is set, so the polynomial is
					// XORed in after the shift only in that case.
					ushort mask = (ushort)((value & 1) == 1 ? 0xFFFF : 0);
					value >>= 1;
					mask &= Poly16;
					value ^= mask;
				}
				crc16Table[index] = value;
			}
		}

		public static ushort GetCrc16(byte[] buf, ushort preCRC)
		{
			uint uByteIndex;
			uint uCrc16;	//use unsigned int for space smaller than ushort

			uCrc16 = preCRC;
			for (uByteIndex = 0; uByteIndex < buf.Length; uByteIndex++)
			{
				// The low 8 bits of (crc XOR byte) select the table entry, which is XORed into the
				// crc shifted right by 8.
				uCrc16 = uCrc16 ^ buf[uByteIndex];
				uint uCRCIndex = uCrc16;

				uCrc16 = uCrc16 >> 8;
				uCrc16 = uCrc16 ^ crc16Table[uCRCIndex & 0xFF];
			}
			return (ushort)uCrc16;
		}
	}
}
