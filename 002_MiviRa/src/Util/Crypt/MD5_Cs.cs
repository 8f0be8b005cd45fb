/*
 * Rotates the bits of a 32-bit unsigned value left or right by n places.
 */
using System.Security.Cryptography;
using Microsoft.Win32;

public static class BitRotation
{
	public static uint RotateLeft(uint x, int n)
	{
		return (x << n) | (x >> 32 - n);
	}

	public static uint RotateRight(uint x, int n)
	{
		return (x >> n) | (x << 32 - n);
	}
}
