/*
 * Holds one license record's Id and a feature bitmap that is read and written one bit at a time.
 */
using System.Collections.Generic;

public class ResourceEntry
{
	private int id;

	private byte[] bytes;

	private List<string> tags;

	public int Id { get => id; set => id = value; }

	public byte[] Data { get => bytes; set => bytes = value; }

	public List<string> Tags { get => tags; set => tags = value; }

	public bool IsBitSet(int feature)
	{
		// Features count from 1, most significant bit first: feature 10 becomes 9, which reads
		// byte 1 with mask 0x40.
		feature -= 1;
		return ((this.Data[feature >> 3] & (0x80 >> (feature & 7))) != 0);
	}

	public void SetBit(int feature, bool value)
	{
		feature -= 1;
		int i = feature >> 3;
		byte b = (byte)(0x80 >> (feature & 7));
		if (value)
		{
			this.Data[i] |= b;
		}
		else
		{
			this.Data[i] &= (byte)(~b);
		}
	}
}
