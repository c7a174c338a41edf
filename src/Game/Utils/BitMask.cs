/*
 * Names each bit of a 32-bit int, Bit0 to Bit31, as its power of two.
 */
namespace Game.Utils
{
	public enum BitMask
	{
		Bit0 = 1,
		Bit1 = 2,
		Bit2 = 4,
		Bit3 = 8,
		Bit4 = 16,
		Bit5 = 32,
		Bit6 = 64,
		Bit7 = 128,
		Bit8 = 256,
		Bit9 = 512,
		Bit10 = 1024,
		Bit11 = 2048,
		Bit12 = 4096,
		Bit13 = 8192,
		Bit14 = 16384,
		Bit15 = 32768,
		Bit16 = 65536,
		Bit17 = 131072,
		Bit18 = 262144,
		Bit19 = 524288,
		Bit20 = 1048576,
		Bit21 = 2097152,
		Bit22 = 4194304,
		Bit23 = 8388608,
		Bit24 = 16777216,
		Bit25 = 33554432,
		Bit26 = 67108864,
		Bit27 = 134217728,
		Bit28 = 268435456,
		Bit29 = 536870912,
		Bit30 = 1073741824,
		/// <summary>
		/// Bit31 is the sign bit, so as a signed int its value is the negative int minimum.
		/// </summary>
		Bit31 = -2147483648
	}
}
