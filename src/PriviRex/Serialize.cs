/*
 * Writes short, int, long, float and double values into a caller-supplied byte array at an offset,
 * one byte at a time in the host's native order, which is the layout Deserialize reads back. Float
 * and double are first turned into a bit pattern through BinaryFloat and BinaryDouble and then
 * split like integers. No length check is made: the array needs 2, 4 or 8 bytes from the offset,
 * or indexing throws IndexOutOfRangeException.
 */
using System;

namespace PriviRex
{
	public static class Serialize
	{
		public static void Short(short v, byte[] dst, int offset)
		{
			if (BitConverter.IsLittleEndian)
			{
				// The byte cast keeps only the low eight bits, so the sign bits that an arithmetic
				// right shift brings in for negative values are dropped. For example, -2 (0xFFFE)
				// writes FE then FF.
				dst[offset++] = (byte)(v >> 0);
				dst[offset++] = (byte)(v >> 8);
			}
			else
			{
				dst[offset++] = (byte)(v >> 8);
				dst[offset++] = (byte)(v >> 0);
			}
		}
		public static void Int(int v, byte[] dst, int offset)
		{
			if (BitConverter.IsLittleEndian)
			{
				dst[offset++] = (byte)(v >> 0);
				dst[offset++] = (byte)(v >> 8);
				dst[offset++] = (byte)(v >> 16);
				dst[offset++] = (byte)(v >> 24);
			}
			else
			{
				dst[offset++] = (byte)(v >> 24);
				dst[offset++] = (byte)(v >> 16);
				dst[offset++] = (byte)(v >> 8);
				dst[offset++] = (byte)(v >> 0);
			}
		}
		public static void Long(long v, byte[] dst, int offset)
		{
			if (BitConverter.IsLittleEndian)
			{
				// Long shift counts go modulo 64, so shifts up to 56 reach every byte. On a
				// little-endian host the value 1 writes 01 followed by seven zero bytes.
				dst[offset++] = (byte)(v >> 0);
				dst[offset++] = (byte)(v >> 8);
				dst[offset++] = (byte)(v >> 16);
				dst[offset++] = (byte)(v >> 24);
				dst[offset++] = (byte)(v >> 32);
				dst[offset++] = (byte)(v >> 40);
				dst[offset++] = (byte)(v >> 48);
				dst[offset++] = (byte)(v >> 56);
			}
			else
			{
				dst[offset++] = (byte)(v >> 56);
				dst[offset++] = (byte)(v >> 48);
				dst[offset++] = (byte)(v >> 40);
				dst[offset++] = (byte)(v >> 32);
				dst[offset++] = (byte)(v >> 24);
				dst[offset++] = (byte)(v >> 16);
				dst[offset++] = (byte)(v >> 8);
				dst[offset++] = (byte)(v >> 0);
			}
		}
		public static void Float(float v, byte[] dst, int offset)
		{
			// converter.binary supplies the uint bit pattern that is split into four bytes, the
			// reverse of Deserialize.Float building its value from such a pattern.
			var converter = new BinaryFloat(v);
			if (BitConverter.IsLittleEndian)
			{
				dst[offset++] = (byte)(converter.binary >> 0);
				dst[offset++] = (byte)(converter.binary >> 8);
				dst[offset++] = (byte)(converter.binary >> 16);
				dst[offset++] = (byte)(converter.binary >> 24);
			}
			else
			{
				dst[offset++] = (byte)(converter.binary >> 24);
				dst[offset++] = (byte)(converter.binary >> 16);
				dst[offset++] = (byte)(converter.binary >> 8);
				dst[offset++] = (byte)(converter.binary >> 0);
			}
		}
		public static void Double(double v, byte[] dst, int offset)
		{
			// The same split is applied to the 64-bit pattern from BinaryDouble, with eight bytes
			// written.
			var converter = new BinaryDouble(v);
			if (BitConverter.IsLittleEndian)
			{
				dst[offset++] = (byte)(converter.binary >> 0);
				dst[offset++] = (byte)(converter.binary >> 8);
				dst[offset++] = (byte)(converter.binary >> 16);
				dst[offset++] = (byte)(converter.binary >> 24);
				dst[offset++] = (byte)(converter.binary >> 32);
				dst[offset++] = (byte)(converter.binary >> 40);
				dst[offset++] = (byte)(converter.binary >> 48);
				dst[offset++] = (byte)(converter.binary >> 56);
			}
			else
			{
				dst[offset++] = (byte)(converter.binary >> 56);
				dst[offset++] = (byte)(converter.binary >> 48);
				dst[offset++] = (byte)(converter.binary >> 40);
				dst[offset++] = (byte)(converter.binary >> 32);
				dst[offset++] = (byte)(converter.binary >> 24);
				dst[offset++] = (byte)(converter.binary >> 16);
				dst[offset++] = (byte)(converter.binary >> 8);
				dst[offset++] = (byte)(converter.binary >> 0);
			}
		}
	}
}
