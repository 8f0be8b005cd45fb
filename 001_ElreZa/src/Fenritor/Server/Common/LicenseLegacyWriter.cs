using Microsoft.Extensions.Logging;
using System;
using System.IO;
using JaldeVik;
using PellaRix;

/// <summary> Writes license records in the legacy license file formats. </summary>
public class LicenseLegacyWriter
{
    /// <summary>
    /// V1 header: five ushorts, one uint and two ushorts, so 10 + 4 + 4 = 18 bytes before the key
    /// words.
    /// </summary>
    public const int HeaderSizeV1 = 18;

    /// <summary>
    /// V2 header: ten ushorts, five -1 shorts, two uints and the last-index ushort, so 20 + 10 + 8
    /// + 2 = 40.
    /// </summary>
    public const int HeaderSizeV2 = 40;

    /// <summary>
    /// V3 header: 22 bytes of ushort fields, 12 for the hash, then 2 + 4 + 2 after it, so 42.
    /// </summary>
    public const int HeaderSizeV3 = 42;

    public const int HeaderSizeV2Alt = 38;

    /// <summary>
    /// V4 fixed part is 48 bytes plus 2 per activation digest, so 60 fits six digests exactly.
    /// </summary>
    public const int HeaderSizeV4 = 60;

    /// <summary> Max time we will retry file operations. </summary>
    public readonly TimeSpan WriteDelay;

    public LicenseLegacyWriter(ILicenseLegacyServerConfigurationEffective configuration, ResilientFileStore storage, ILogger<LicenseServerLogCategory> logger)
    {
        // Passed to every Storage call in this class as the limit for retrying file operations.
        WriteDelay = TimeSpan.FromSeconds(2);

        Configuration = configuration;
        Storage = storage;
        Logger = logger;
    }

    /// <summary> Configuration. </summary>
    public ILicenseLegacyServerConfiguration Configuration { get; }

    public ResilientFileStore Storage { get; }

    public ILogger Logger { get; }

    /// <summary>
    /// Index 0 names the main file. Other indexes give backup_ plus the decimal index, e.g.
    /// backup_12, followed by a suffix.
    /// </summary>
    public string BuildFileSuffix(int hashIndex) => hashIndex switch
    {
        0 => ResourceStrings.GetString(8158),
        _ => $"backup_{hashIndex}{ResourceStrings.GetString(7998)}"
    };

    public string GetBackupFileName() => ResourceStrings.GetString(8090);

    public string GetFilePath(int hashIndex = 0) =>
        Path.Combine(Configuration.LicenseFilesFolderPath, BuildFileSuffix(hashIndex));

    public string GetBackupFilePath() => Path.Combine(Configuration.LicenseFilesFolderPath, GetBackupFileName());

    /// <summary>
    /// Picks a file format from the license fields, then writes it. Formats 1 to 3 write only for
    /// index 0; any other index returns true without writing.
    /// </summary>
    public bool WriteLicenseRecord(int hashIndex, uint[] toXor, LicenseBase4 secrets)
    {
        LogHelper.Log(Logger, new EventId(1030000180), new object[] { hashIndex, toXor, secrets });

        bool result = false;
        int fileType;
        // Type 12, or a storage-type license with more than one digest, always uses format 4,
        // whatever the version.
        if (secrets.Type == 12 || (secrets.Storage_type_has && secrets.Activation_digest_count > 1))
            fileType = 4;
        else
        {
            fileType = 3;
            if (secrets.KeyType != KeyType.KeyLess)
            {
                if (secrets.Type == 1 || secrets.Type == 15)
                {
                    if (secrets.Major >= 14 && secrets.Major <= 30)
                    {
                        // Minor 2001–2049 gives format 1 and 2050–2059 gives format 2. Anything
                        // else stays format 3, as do keyless keys, other types and majors outside
                        // 14–30.
                        if (secrets.Minor > 2000 && secrets.Minor < 2050)
                            fileType = 1;
                        else if (secrets.Minor > 2000 && secrets.Minor < 2060)
                            fileType = 2;
                    }
                }
            }
        }
        LogHelper.Log(Logger, new EventId(1030000190), new object[] { fileType });

        switch (fileType)
        {
            case 1:
                result = hashIndex != 0 || WriteLicenseV1(toXor, secrets);
                break;

            case 2:
                result = hashIndex != 0 || WriteLicenseV2(toXor, secrets);
                break;

            case 3:
                result = hashIndex != 0 || WriteLicenseV3(toXor, secrets);
                break;

            case 4:
                // With no key, one file is written per activation digest, stopping at the first
                // failure. With zero digests nothing is written and the result stays false.
                if (toXor == null)
                {
                    for (int i = 0; i < secrets.Activation_digest_count; i++)
                        if (!(result = WriteLicenseV4(toXor, i, secrets)))
                            break;
                }
                else if (hashIndex == 0)
                    result = true;
                else
                    result = WriteLicenseV4(toXor, hashIndex, secrets);
                break;
        }
        return result;
    }

    /// <summary>
    /// Deletes indexes 0 to count - 1, so count 3 removes the main file and backup_1 and backup_2.
    /// </summary>
    public void DeleteLicenseFiles(int count)
    {
        LogHelper.Log(Logger, new EventId(1030000200), Array.Empty<object>());

        for (int i = 0; i < count; i++)
            Storage.TryDeleteFile(GetFilePath(i), WriteDelay);
    }

    /// <summary>
    /// A first byte of 'S' means Short. Any other content, even empty or unreadable, means Full,
    /// and a missing file means None. By default the marker is deleted once read.
    /// </summary>
    public LicenseFileFormat DetectFileFormat(bool deleteFile = true)
    {
        LicenseFileFormat result = LicenseFileFormat.None;
        string backupFilePath = GetBackupFilePath();
        if (File.Exists(backupFilePath))
        {
            byte[] bytes = Storage.ReadFile(backupFilePath);
            if (deleteFile)
                Storage.TryDeleteFile(backupFilePath, WriteDelay);

            result = bytes != null && bytes.Length != 0 && bytes[0] == (byte)'S'
                ? LicenseFileFormat.Short
                : LicenseFileFormat.Full;
        }
        return result;
    }

    public void SaveFormatMarker(LicenseFileFormat format)
    {
        LogHelper.Log(Logger, new EventId(1030000210), new object[] { format });

        // None cannot be stored, because DetectFileFormat already reads a missing file as None.
        if (format == LicenseFileFormat.None)
            throw new ArgumentException("Archived state expected but none was provided.", nameof(format));

        // The marker is a one-byte file, 'F' or 'S', matching what DetectFileFormat checks.
        Storage.TryWriteFile(GetBackupFilePath(), new byte[] { format == LicenseFileFormat.Full ? (byte)'F' : (byte)'S' }, WriteDelay);
    }

    protected bool WriteLicenseV1(uint[] toXor, LicenseBase4 secrets)
    {
        uint[] keyToSave = toXor;
        int keyStorageLastIndex = -1;
        if (keyToSave != null)
            keyStorageLastIndex = keyToSave.Length - 1;

        var bytesToSave = new byte[HeaderSizeV1 + ((keyStorageLastIndex + 1) * 4)];
        using (var stream = new MemoryStream(bytesToSave))
        using (var writer = new BinaryWriter(stream))
        {
            // Major 14 is stored as 1.
            writer.Write((ushort)(secrets.Major == 14 ? 1 : secrets.Major));
            writer.Write((ushort)1);
            writer.Write((ushort)secrets.Minor);
            writer.Write((ushort)secrets.Time_up);
            writer.Write((ushort)secrets.Activation_digest[0]);
            writer.Write((uint)secrets.Expiration_date);
            writer.Write((ushort)secrets.Id);
            // Stores the last index, not the count: no key gives -1, written as 0xFFFF.
            writer.Write((ushort)keyStorageLastIndex);

            for (int i = 0; i <= keyStorageLastIndex; i++)
                writer.Write((ushort)toXor[i]);
        }
        // The whole buffer, header and key words, is scrambled before it goes to disk.
        SignedPayloadVerifier.ScrambleBuffer(bytesToSave, bytesToSave, bytesToSave.Length, false);
        string hashFilePath = GetFilePath(0);
        LogHelper.Log(Logger, new EventId(1030000220), new object[] { hashFilePath, bytesToSave });
        if (Storage.TryWriteFile(hashFilePath, bytesToSave, WriteDelay))
            return true;
        return false;
    }

    protected bool WriteLicenseV2(uint[] toXor, LicenseBase4 secrets)
    {
        uint[] keyToSave = toXor;
        int keyStorageLastIndex = -1;
        if (keyToSave != null)
            keyStorageLastIndex = keyToSave.Length - 1;

        var bytesToSave = new byte[HeaderSizeV2 + ((keyStorageLastIndex + 1) * 4)];
        using (var stream = new MemoryStream(bytesToSave))
        using (var writer = new BinaryWriter(stream))
        {
            writer.Write((ushort)32301);
            if (secrets.Type == 1 && secrets.Major != short.MinValue)
                writer.Write((ushort)1);
            else
                writer.Write((ushort)secrets.Major);
            writer.Write((ushort)secrets.Minor);
            writer.Write((ushort)secrets.Time_up);
            writer.Write((ushort)secrets.Id);
            writer.Write((ushort)secrets.Max_channels);
            writer.Write((ushort)secrets.Max_users);
            writer.Write((ushort)secrets.Activation_digest[0]);
            writer.Write((short)(-1));
            writer.Write((ushort)(int)secrets.storage_type);
            writer.Write((short)(-1));
            writer.Write((short)(-1));
            writer.Write((short)(-1));
            writer.Write((short)(-1));
            writer.Write((short)(-1));
            writer.Write(0u);
            writer.Write((uint)secrets.Expiration_date);
            writer.Write((ushort)keyStorageLastIndex);

            for (int i = 0; i <= keyStorageLastIndex; i++)
                writer.Write(toXor[i]);
        }
        SignedPayloadVerifier.ScrambleBuffer(bytesToSave, bytesToSave, bytesToSave.Length, false);
        string hashFilePath = GetFilePath(0);
        LogHelper.Log(Logger, new EventId(1030000220), new object[] { hashFilePath, bytesToSave });
        if (Storage.TryWriteFile(hashFilePath, bytesToSave, WriteDelay))
            return true;

        return false;
    }

    protected bool WriteLicenseV3(uint[] toXor, LicenseBase4 secrets)
    {
        uint[] keyToSave = toXor;
        int keyStorageLastIndex = -1;
        if (keyToSave != null)
            keyStorageLastIndex = keyToSave.Length - 1;

        var bytesToSave = new byte[HeaderSizeV3 + ((keyStorageLastIndex + 1) * 4)];
        using (var stream = new MemoryStream(bytesToSave))
        using (var writer = new BinaryWriter(stream))
        {
            writer.Write((ushort)32302);
            if (secrets.KeyType == KeyType.KeyLess && secrets.Type == 2)
                writer.Write((ushort)2001);
            else
                writer.Write((ushort)secrets.Type);
            if (((secrets.Type == 1 && secrets.Minor >= 800) || (secrets.Type == 2 && secrets.Minor >= 900)) || secrets.Type == 15)
                writer.Write((ushort)secrets.Max_clients);
            else if ((secrets.Type == 1 || secrets.Type == 15)
                && secrets.Major != short.MinValue)
                writer.Write((ushort)1);
            else
                writer.Write((ushort)secrets.Major);

            int minor = secrets.Minor;
            // When both Minor and Max_time_up are at least 800, the smaller of the two is used.
            if (secrets.Minor >= 800 && secrets.Max_time_up >= 800)
            {
                if (secrets.Minor >= secrets.Max_time_up)
                    minor = secrets.Max_time_up;
                else
                    minor = secrets.Minor;
            }
            // Integer division: minor 845 becomes 2000 + 84 = 2084.
            if ((secrets.Type == 1 || secrets.Type == 2 || secrets.Type == 15) && !secrets.Storage_type_has)
                minor = 2000 + (minor / 10);
            writer.Write((ushort)minor);
            writer.Write((ushort)secrets.Time_up);
            writer.Write((ushort)secrets.Id);
            writer.Write((ushort)secrets.Max_channels);
            writer.Write((ushort)secrets.Max_users);
            writer.Write((ushort)secrets.Activation_digest[0]);
            writer.Write((short)(-1));
            writer.Write((ushort)(int)secrets.storage_type);
            BinaryStringWriter.WriteFixed(writer, secrets.Hash, 12);
            writer.Write((ushort)secrets.storage_type_controller_nr);
            writer.Write((uint)secrets.Expiration_date);
            writer.Write((ushort)keyStorageLastIndex);

            for (int i = 0; i <= keyStorageLastIndex; i++)
                writer.Write(toXor[i]);
        }
        SignedPayloadVerifier.ScrambleBuffer(bytesToSave, bytesToSave, bytesToSave.Length, false);
        var hashFilePath = GetFilePath(0);
        LogHelper.Log(Logger, new EventId(1030000220), new object[] { hashFilePath, bytesToSave });
        if (Storage.TryWriteFile(hashFilePath, bytesToSave, WriteDelay))
            return true;
        return false;
    }

    protected bool WriteLicenseV4(uint[] toXor, int hashIndex, LicenseBase4 secrets)
    {
        uint[] keyToSave = toXor;
        int keyStorageLastIndex = -1;
        if (keyToSave != null)
            keyStorageLastIndex = keyToSave.Length - 1;

        // The MemoryStream wraps a fixed array and cannot grow. With no key and more than six
        // digests, a Write throws.
        var bytesToSave = new byte[HeaderSizeV4 + ((keyStorageLastIndex + 1) * 4)];
        using (var stream = new MemoryStream(bytesToSave))
        using (var writer = new BinaryWriter(stream))
        {
            writer.Write((ushort)32304);
            writer.Write((ushort)secrets.Type);
            writer.Write((ushort)secrets.Id);
            writer.Write((ushort)secrets.Minor);
            writer.Write((ushort)secrets.Major);
            writer.Write((ushort)secrets.Max_channels);
            writer.Write((ushort)secrets.Max_users);
            // The digest for this file's own index comes before the full digest list.
            writer.Write((ushort)secrets.Activation_digest[hashIndex]);
            writer.Write((ushort)secrets.Time_up);
            for (int i = 0; i < secrets.Activation_digest_count; i++)
                writer.Write((ushort)secrets.Activation_digest[i]);
            writer.Write((ushort)(int)secrets.storage_type);
            writer.Write((ushort)0);
            BinaryStringWriter.WritePadded(writer, secrets.Hash, 16);
            writer.Write((ushort)secrets.storage_type_controller_nr);
            writer.Write((ushort)secrets.num_versions);
            writer.Write((uint)secrets.Expiration_date);
            writer.Write((ushort)keyStorageLastIndex);
            for (int i = 0; i <= keyStorageLastIndex; i++)
                writer.Write((ushort)toXor[i]);
        }
        SignedPayloadVerifier.ScrambleBuffer(bytesToSave, bytesToSave, bytesToSave.Length, false);
        string hashFilePath = GetFilePath(hashIndex);
        LogHelper.Log(Logger, new EventId(1030000220), new object[] { hashFilePath, bytesToSave });
        if (Storage.TryWriteFile(hashFilePath, bytesToSave, WriteDelay))
            return true;
        return false;
    }
}
