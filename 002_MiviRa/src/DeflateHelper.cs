/*
 * Compresses and decompresses byte arrays as raw Deflate data, with no zlib or gzip header, using
 * in-memory streams.
 */
using System.IO;
using System.IO.Compression;

public class DeflateHelper
{
    public static byte[] Compress(byte[] data)
    {
        System.IO.MemoryStream compressedStream = new System.IO.MemoryStream();
        using (System.IO.Compression.DeflateStream compressor = new System.IO.Compression.DeflateStream(compressedStream, System.IO.Compression.CompressionLevel.Optimal))
        {
            compressor.Write(data, 0, data.Length);
        }
        // The DeflateStream must be disposed before ToArray so that its final block is written.
        // MemoryStream.ToArray still works after the stream is closed.
        return compressedStream.ToArray();
    }

    public static byte[] Decompress(byte[] compressedData)
    {
        System.IO.MemoryStream input = new System.IO.MemoryStream(compressedData);
        System.IO.MemoryStream output = new System.IO.MemoryStream();
        using (System.IO.Compression.DeflateStream decompressor = new System.IO.Compression.DeflateStream(input, System.IO.Compression.CompressionMode.Decompress))
        {
            // Input that is not valid Deflate data makes this copy throw InvalidDataException.
            decompressor.CopyTo(output);
        }
        return output.ToArray();
    }
}
