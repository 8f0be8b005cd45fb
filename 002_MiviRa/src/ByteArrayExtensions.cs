/*
 * Reads and writes little-endian unsigned integers in byte arrays, and compares, joins and copies
 * byte arrays. The integer helpers take index as a count of whole values, not as a byte offset.
 */
using System;

public static class ByteArrayExtensions
{
    /// <summary>
    /// Index 3 reads bytes 6 and 7, and the bytes 0x34, 0x12 give 0x1234.
    /// </summary>
    public static ushort ReadUInt16(this byte[] data, int index) => (ushort)(data[2 * index] | (data[2 * index + 1] << 8));

    public static void WriteUInt16(this byte[] data, int index, ushort value)
    {
        data[2 * index] = (byte)(value & 0xff);
        data[2 * index + 1] = (byte)((value >> 8) & 0xff);
    }

    /// <summary>
    /// Index 2 covers bytes 8 to 11, lowest byte first.
    /// </summary>
    public static uint ReadUInt32(this byte[] data, int index) => (uint)data[4 * index] | ((uint)data[4 * index + 1] << 8) | ((uint)data[4 * index + 2] << 16) | ((uint)data[4 * index + 3] << 24);

    public static void WriteUInt32(this byte[] data, int index, uint value)
    {
        data[4 * index] = (byte)(value & 0xff);
        data[4 * index + 1] = (byte)((value >> 8) & 0xff);
        data[4 * index + 2] = (byte)((value >> 16) & 0xff);
        data[4 * index + 3] = (byte)((value >> 24) & 0xff);
    }

    public static bool BytesEqual(this byte[] a, byte[] b)
    {
        // A null array on either side throws NullReferenceException.
        if (a.Length != b.Length)
        {
            return false;
        }

        for (int i = 0; i < a.Length; i++)
        {
            if (a[i] != b[i])
            {
                return false;
            }
        }

        return true;
    }

    public static byte[] Concat(byte[] a, byte[] b)
    {
        byte[] result = new byte[a.Length + b.Length];
        Buffer.BlockCopy(a, 0, result, 0, a.Length);
        Buffer.BlockCopy(b, 0, result, a.Length, b.Length);
        return result;
    }

    public static byte[] Slice(this byte[] data, int offset, int length = -1)
    {
        if (length < 0)
        {
            // A negative length means "to the end": a 10-byte array with offset 4 yields its last
            // 6 bytes, always as a new copy.
            length = data.Length - offset;
        }

        byte[] result = new byte[length];
        Buffer.BlockCopy(data, offset, result, 0, length);
        return result;
    }
}
