/*
 * Returns the CRC-32 of bytes[0..length) as an unsigned value widened to long.
 */
using System;
using System.IO.Hashing;

/// <summary>
/// 通信データのCRC
/// </summary>
public static class CRC32
{
	public static long GetValue(byte[] bytes, int length)
	{
		return Crc32.HashToUInt32(new ReadOnlySpan<byte>(bytes, 0, length));
	}
}
