/*
 * Reads short, int, long, float and double values from a byte array at a given offset. Each value
 * is built from its bytes with shifts and ORs in the host's native byte order, so it reverses
 * Serialize on a host of the same endianness. Float and double are first assembled as unsigned bit
 * patterns and then handed to BinaryFloat and BinaryDouble for their value. The offset is a copy,
 * so callers advance their own position by 2, 4 or 8.
 */
using System;

namespace PriviRex
{
	public static class Deserialize
	{
		public static short Short(byte[] src, int offset)
		{
			if (BitConverter.IsLittleEndian)
			{
				// Bytes are promoted to int before shifting, and the cast keeps the low 16 bits.
				// Little-endian bytes FF 7F give 0x7FFF (32767), while 00 80 give -32768.
				return (short)((src[offset++] << 0) | (src[offset++] << 8));
			}
			else
			{
				return (short)((src[offset++] << 8) | (src[offset++] << 0));
			}
		}
		public static int Int(byte[] src, int offset)
		{
			if (BitConverter.IsLittleEndian)
			{
				return (src[offset++] << 0) | (src[offset++] << 8) | (src[offset++] << 16) | (src[offset++] << 24);
			}
			else
			{
				return (src[offset++] << 24) | (src[offset++] << 16) | (src[offset++] << 8) | (src[offset++] << 0);
			}
		}
		public static long Long(byte[] src, int offset)
		{
			if (BitConverter.IsLittleEndian)
			{
				// Each byte is widened to ulong first because an int shift takes its count modulo
				// 32, so <<32 would act as <<0 and fold the high bytes onto the low ones.
				return (long)(((ulong)src[offset++] << 0) | ((ulong)src[offset++] << 8) | ((ulong)src[offset++] << 16) | ((ulong)src[offset++] << 24) | ((ulong)src[offset++] << 32) | ((ulong)src[offset++] << 40) | ((ulong)src[offset++] << 48) | ((ulong)src[offset++] << 56));
			}
			else
			{
				return (long)(((ulong)src[offset++] << 56) | ((ulong)src[offset++] << 48) | ((ulong)src[offset++] << 40) | ((ulong)src[offset++] << 32) | ((ulong)src[offset++] << 24) | ((ulong)src[offset++] << 16) | ((ulong)src[offset++] << 8) | ((ulong)src[offset++] << 0));
			}
		}
		public static float Float(byte[] src, int offset)
		{
			if (BitConverter.IsLittleEndian)
			{
				var binary = (uint)((src[offset++] << 0) | (src[offset++] << 8) | (src[offset++] << 16) | (src[offset++] << 24));
				return new BinaryFloat(binary).value;
			}
			else
			{
				var binary = (uint)((src[offset++] << 24) | (src[offset++] << 16) | (src[offset++] << 8) | (src[offset++] << 0));
				return new BinaryFloat(binary).value;
			}
		}
		public static double Double(byte[] src, int offset)
		{
			if (BitConverter.IsLittleEndian)
			{
				var binary = ((ulong)src[offset++] << 0) | ((ulong)src[offset++] << 8) | ((ulong)src[offset++] << 16) | ((ulong)src[offset++] << 24) | ((ulong)src[offset++] << 32) | ((ulong)src[offset++] << 40) | ((ulong)src[offset++] << 48) | ((ulong)src[offset++] << 56);
				return new BinaryDouble(binary).value;
			}
			else
			{
				var binary = ((ulong)src[offset++] << 56) | ((ulong)src[offset++] << 48) | ((ulong)src[offset++] << 40) | ((ulong)src[offset++] << 32) | ((ulong)src[offset++] << 24) | ((ulong)src[offset++] << 16) | ((ulong)src[offset++] << 8) | ((ulong)src[offset++] << 0);
				return new BinaryDouble(binary).value;
			}
		}
	}
}
