/// <summary>
/// Computes the standard reflected CRC-32: the constructor fills a 256-entry table from polynomial
/// 0xEDB88320, and ComputeChecksum feeds each byte through it, starting from all ones and inverting
/// at the end, so empty data gives 0.
/// </summary>
public class Crc32
{
    private readonly uint[] table = new uint[256];

    public Crc32()
    {
        uint polynomial = 0xedb88320U;
        for (uint r = 0; r < 256; r++)
        {
            uint r_ = r;
            for (int j = 0; j < 8; j++)
            {
                r_ = ((r_ & 1) > 0) ? (polynomial ^ (r_ >> 1)) : (r_ >> 1);
            }
            this.table[r] = r_;
        }
    }

    /// <summary>
    /// 计算指定数据块的CRC32校验和。
    /// </summary>
    /// <param name="data">要进行校验的数据块。</param>
    /// <returns>指定数据块的CRC32校验和。</returns>
    public uint ComputeChecksum(byte[] data)
    {
        uint crc = uint.MaxValue;
        for (int i = 0; i < data.Length; i++)
            crc = (uint)(this.table[(int)(crc & 0xff) ^ data[i]] ^ (crc >> 8));
        return ~crc;
    }
}
