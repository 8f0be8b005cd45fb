/// <summary>
/// Holds one record's id, its tags and a flag byte array read by 1-based bit numbers, with the most
/// significant bit of each byte first.
/// </summary>
public class BitFlagEntry
{
    private int recordId;
    private byte[] data;
    private List<string> tags;

    public int RecordId
    {
        get => recordId;
        set => recordId = value;
    }

    public byte[] Data
    {
        get => data;
        set => data = value;
    }

    public List<string> Tags
    {
        get => tags;
        set => tags = value;
    }

    /// <summary>
    /// Bit 10 gives index 9, byte 1 and mask 128 &gt;&gt; 1 = 64; bit must run from 1 to
    /// Data.Length * 8, or the array index throws.
    /// </summary>
    public bool IsBitSet(int bit)
    {
        int index = bit - 1;
        int byteIndex = index >> 3;
        byte mask = (byte)(128 >> (index & 7));
        return (Data[byteIndex] & mask) != 0;
    }

    public void SetBit(int bit, bool value)
    {
        int index = bit - 1;
        int byteIndex = index >> 3;
        byte mask = (byte)(128 >> (index & 7));
        if (value)
        {
            Data[byteIndex] |= mask;
            return;
        }
        Data[byteIndex] &= (byte)~mask;
    }
}
