/*
 * Reads and writes a fixed 12-byte header of three little-endian Int32 values (Version, Flags,
 * SignatureLength) in that order through BinaryWriter and BinaryReader. Deserialize rejects
 * buffers shorter than the header and ignores trailing bytes, which SignedPayloadVerifier then
 * splits using SignatureLength.
 */
using System;
using System.IO;

public class PayloadHeader
{
    /// <summary>
    /// Three 4-byte integers give 3 × 4 = 12; SignedPayloadVerifier uses this as the offset of the
    /// data after the header.
    /// </summary>
    public const int HeaderSize = 12;

    private int version;
    private int flags;
    private int signatureLength;

    public int Version { get => version; set => version = value; }
    public int Flags { get => flags; set => flags = value; }
    public int SignatureLength { get => signatureLength; set => signatureLength = value; }

    public byte[] Serialize()
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(this.Version);
                bw.Write(this.Flags);
                bw.Write(this.SignatureLength);
            }
            // The writer has already closed the MemoryStream here, but ToArray still returns its
            // contents after closing.
            return ms.ToArray();
        }
    }

    public static PayloadHeader Deserialize(byte[] licenseMetaData)
    {
        if (licenseMetaData.Length < HeaderSize)
        {
            throw new InvalidDataException(ResourceStrings.GetString(20515));
        }

        using (MemoryStream ms = new MemoryStream(licenseMetaData))
        {
            using (BinaryReader br = new BinaryReader(ms))
            {
                var rs = new PayloadHeader();
                rs.Version = br.ReadInt32();
                rs.Flags = br.ReadInt32();
                rs.SignatureLength = br.ReadInt32();
                return rs;
            }
        }
    }
}
