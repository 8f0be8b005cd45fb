/*
 * Loads a flag file into per-record bit sets and answers whether a record has a given bit. Notify
 * stores the path, reads all bytes and passes them to DecryptAndParse. That method checks an outer
 * trailing check digit, runs the rest through ScrambleBuffer, checks an inner trailing check
 * digit, and hands the bytes before it to ReadRecords.
 */
using Microsoft.Extensions.Logging;

public class ResourceFile : ILicenseEvents
{
    private readonly ILogger logger;
    private string filePath;
    private int columns2;
    private int rows2;
    private int version2;

    public Dictionary<int, BitFlagEntry> Entries;

    public ResourceFile(ILogger<LicenseServerLogCategory> logger)
    {
        Entries = new Dictionary<int, BitFlagEntry>();
        this.logger = logger;
    }

    public ILogger Logger => logger;

    public string FilePath
    {
        get => filePath;
        private set => filePath = value;
    }

    public int Columns2
    {
        get => columns2;
        set => columns2 = value;
    }

    public int Rows2
    {
        get => rows2;
        set => rows2 = value;
    }

    public int Version2
    {
        get => version2;
        set => version2 = value;
    }

    public bool IsConnected => !string.IsNullOrEmpty(FilePath);

    public void Notify(string path)
    {
        FilePath = path;
        LogHelper.LogEvent(Logger, 1040000000, FilePath);
        DecryptAndParse(File.ReadAllBytes(FilePath));
        LogHelper.LogEvent(Logger, 1040000010, Entries.Count);
    }

    public bool IsEnabled(int recordId, Enum flag)
    {
        return IsEnabled(recordId, Convert.ToInt32(flag));
    }

    public bool IsEnabled(int recordId, int bit)
    {
        // A record id with no entry counts as enabled; only loaded records are tested bit by bit.
        return !Entries.TryGetValue(recordId, out BitFlagEntry? entry) || entry.IsBitSet(bit);
    }

    public void DecryptAndParse(byte[] data)
    {
        byte checkDigit = SignedPayloadVerifier.ComputeCheckDigit(data, data.Length - 1);
        if (checkDigit != data[data.Length - 1])
        {
            LogHelper.LogEvent(Logger, 1040000020);
            throw new Exception(ResourceStrings.GetString(10159));
        }

        // For a 100-byte file, 99 bytes go through ScrambleBuffer in place, and the last of those
        // is the inner check digit, leaving 98 bytes for ReadRecords.
        byte[] buffer = new byte[data.Length - 1];
        Array.Copy(data, buffer, buffer.Length);
        SignedPayloadVerifier.ScrambleBuffer(buffer, buffer, buffer.Length, true);

        if (SignedPayloadVerifier.ComputeCheckDigit(buffer, buffer.Length - 1) != buffer[buffer.Length - 1])
        {
            LogHelper.LogEvent(Logger, 1040000030);
            throw new Exception(ResourceStrings.GetString(9773));
        }

        using (var stream = new MemoryStream(buffer, 0, buffer.Length - 1))
        {
            ReadRecords(stream);
        }
    }

    public void ReadRecords(Stream stream)
    {
        using (var reader = new BinaryReader(stream))
        {
            // The header is five Int16 values. Each record then holds an Int16 id and recordSize -
            // 2 flag bytes, so recordSize counts the id.
            int count = reader.ReadInt16();
            int recordSize = reader.ReadInt16();
            Rows2 = reader.ReadInt16();
            Version2 = reader.ReadInt16();
            Columns2 = reader.ReadInt16();

            for (int i = 0; i < count; i++)
            {
                var entry = new BitFlagEntry();
                entry.RecordId = reader.ReadInt16();
                entry.Data = new byte[recordSize - 2];
                reader.Read(entry.Data, 0, entry.Data.Length);
                // Entries is not cleared before reading, so a later load adds to earlier records,
                // and a repeated id replaces its entry.
                Entries[entry.RecordId] = entry;
            }
        }
    }
}
