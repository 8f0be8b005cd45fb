/*
 * Reads and writes the fixed package header: three 32-bit integers, Version, Flags and
 * SignatureLength, in that order, encoded little-endian by BinaryWriter and BinaryReader.
 * Serialize always yields HeaderLength bytes, and Parse reads only the first 12 bytes, ignoring
 * anything after them.
 */
using System.IO;

public class PackageHeader
{
    #region Public variables

    /// <summary>
    /// Three Int32 fields of 4 bytes each; Parse's length check depends on this matching the fields
    /// written.
    /// </summary>
    public const int HeaderLength = 12;

    #endregion

    #region Public properties

    public int Version { get; set; }
    public int Flags { get; set; }
    public int SignatureLength { get; set; }

    #endregion

    #region Public methods

    /// <summary>
    /// Writes the header fields to a byte array
    /// </summary>
    public byte[] Serialize()
    {
        using var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream);

        writer.Write(Version);
        writer.Write(Flags);
        writer.Write(SignatureLength);

        return stream.ToArray();
    }

    /// <summary>
    /// Reads the header fields from the beginning of the data
    /// </summary>
    public static PackageHeader Parse(byte[] data)
    {
        if (data.Length < HeaderLength)
            throw new InvalidDataException(StringTable.Get(38971));

        using var stream = new MemoryStream(data);
        using var reader = new BinaryReader(stream);

        return new PackageHeader
        {
            Version         = reader.ReadInt32(),
            Flags           = reader.ReadInt32(),
            SignatureLength = reader.ReadInt32()
        };
    }

    #endregion
}
