/// <summary>
/// Computes the reflected CRC-32 with polynomial 0xEDB88320: the constructor fills a 256-entry
/// table once per instance, and ComputeChecksum feeds each byte through it, starting from
/// 0xFFFFFFFF and inverting the result, so an empty array yields 0.
/// </summary>
public class Crc32
{
    #region Constructors

    public Crc32()
    {
        for (var i = 0; i < 256; i++)
        {
            var value = (uint)i;

            for (var bit = 0; bit < 8; bit++)
                value = (value & 1u) != 0u ? 0xEDB88320u ^ (value >> 1) : value >> 1;

            _table[i] = value;
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Computes the CRC32 checksum of the data
    /// </summary>
    public uint ComputeChecksum(byte[] data)
    {
        var crc = 0xFFFFFFFFu;

        for (var i = 0; i < data.Length; i++)
            crc = _table[(crc & 0xFFu) ^ data[i]] ^ (crc >> 8);

        return ~crc;
    }

    #endregion

    #region Private variables

    private readonly uint[] _table = new uint[256];

    #endregion
}
