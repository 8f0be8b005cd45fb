/*
 * Keeps one binary lease file per slot in the configured license folder, named "SHARED.nnnnnnnnn"
 * for prefix 0 and "LEASES-<prefix>.nnnnnnnnn" otherwise, where nnnnnnnnn is the one-based slot
 * number. EnumerateLicenseFiles finds the files of a prefix, and ReadRecord turns each one into a
 * SlotItem by reading a header whose layout depends on its first value. In active mode ReadRecord
 * may also rewrite or delete the file. Every read, write and delete goes through
 * ResilientFileStore with one of the two timeouts. BinaryStringReader and BinaryStringWriter
 * define the length-prefixed UTF-16 strings in these files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Extensions.Logging;

public partial class LicenseFileManager2 {
    /// <summary>
    /// Timeout for most store calls; QuickTimeout is used only for stream creation,
    /// DeleteFileQuickly and deleting files whose first value is 200 or more.
    /// </summary>
    public readonly TimeSpan ShortTimeout = TimeSpan.FromSeconds(2);
    public readonly TimeSpan QuickTimeout = TimeSpan.FromMilliseconds(200);
    private readonly PellaRix.ILicenseLegacyServerConfiguration FConfiguration;
    private readonly ResilientFileStore FService;
    private readonly ILogger FLogger;

    public LicenseFileManager2(PellaRix.ILicenseLegacyServerConfigurationEffective AConfiguration, ResilientFileStore AService,
        Microsoft.Extensions.Logging.ILogger<LicenseServerLogCategory> ALogger) {
        FConfiguration = AConfiguration;
        FService = AService;
        FLogger = ALogger;
    }

    public PellaRix.ILicenseLegacyServerConfiguration Configuration {
        get { return FConfiguration; }
    }

    public ResilientFileStore Store {
        get { return FService; }
    }

    public Microsoft.Extensions.Logging.ILogger Logger {
        get { return FLogger; }
    }

    /// <summary>
    /// The item is padded to nine digits, so prefix 0 and item 5 give "SHARED.000000005", and
    /// prefix 3 gives "LEASES-3.000000005".
    /// </summary>
    public string BuildFileName(int ASlotMaskPrefix, int ASlotMaskItem) {
        if (ASlotMaskPrefix == 0) {
            return "SHARED." + ASlotMaskItem.ToString("D9");
        }
        return "LEASES-" + ASlotMaskPrefix.ToString() + "." + ASlotMaskItem.ToString("D9");
    }

    public string BuildSearchPattern(int ASlotMaskPrefix) {
        if (ASlotMaskPrefix != 0) {
            return "LEASES-" + ASlotMaskPrefix.ToString() + ".*";
        }
        return "SHARED.*";
    }

    public string GetFilePath(int ASlotMaskPrefix, int ASlotMaskItem) {
        return Path.Combine(Configuration.LicenseFilesFolderPath, BuildFileName(ASlotMaskPrefix, ASlotMaskItem));
    }

    public string GetSearchPath(int ASlotMaskPrefix) {
        return Path.Combine(Configuration.LicenseFilesFolderPath, BuildSearchPattern(ASlotMaskPrefix));
    }

    /// <summary>
    /// Lazy: the folder is listed on the first MoveNext, not at the call. A file is kept only if
    /// its extension is all digits and parses to a positive int; ".000000000" and extensions too
    /// long for an int are skipped.
    /// </summary>
    public IEnumerable<FileInfo> EnumerateLicenseFiles(int ASlotMaskPrefix) {
        var slotMaskPrefixFolder = new DirectoryInfo(Configuration.LicenseFilesFolderPath);
        var slotMaskFileNamePattern = BuildSearchPattern(ASlotMaskPrefix);
        var slotMaskLeaseFiles = slotMaskPrefixFolder.GetFiles(slotMaskFileNamePattern);

        foreach (var slotMaskLeaseFile in slotMaskLeaseFiles) {
            var fileExtension = slotMaskLeaseFile.Extension;
            if ((fileExtension.Length <= 1) || !fileExtension.Substring(1).All(char.IsDigit)) {
                continue;
            }

            if (!int.TryParse(fileExtension.Substring(1), out var slotMaskItem)) {
                continue;
            }

            if (slotMaskItem <= 0) {
                continue;
            }

            yield return slotMaskLeaseFile;
        }
    }

    /// <summary>
    /// Passes true to ReadRecord, so no file is rewritten or deleted. Ordering by extension string
    /// matches numeric order for the nine-digit names from BuildFileName.
    /// </summary>
    public IEnumerable<SlotItem> EnumerateAllRecords(int ASlotMaskPrefix, int ASlotMaskItemsMax) {
        foreach (var slotMaskLeaseFile in EnumerateLicenseFiles(ASlotMaskPrefix).OrderBy(f => f.Extension)) {
            var slotMaskLeaseFileModel = ReadRecord(slotMaskLeaseFile, ASlotMaskPrefix, ASlotMaskItemsMax, true);
            if (slotMaskLeaseFileModel != null) {
                yield return slotMaskLeaseFileModel;
            }
        }
    }

    /// <summary>
    /// Passes false to ReadRecord, so expired or non-lease files may be deleted or rewritten while
    /// enumerating. Only the files that survive are yielded.
    /// </summary>
    public IEnumerable<SlotItem> EnumerateActiveRecords(int ASlotMaskPrefix, int ASlotMaskItemsMax) {
        foreach (var slotMaskLeaseFile in EnumerateLicenseFiles(ASlotMaskPrefix).OrderBy(f => f.Extension)) {
            var slotMaskLeaseFileModel = ReadRecord(slotMaskLeaseFile, ASlotMaskPrefix, ASlotMaskItemsMax, false);
            if (slotMaskLeaseFileModel != null) {
                yield return slotMaskLeaseFileModel;
            }
        }
    }

    public byte[] ReadFile(string AFilePath) {
        return Store.TryReadFile(AFilePath, ShortTimeout);
    }

    public void WriteFile(string AFilePath, byte[] AData) {
        Store.TryWriteFile(AFilePath, AData, ShortTimeout);
    }

    public bool DeleteFile(string AFilePath) {
        Logger.LogTrace(1030000400, "DeleteFile: AFilePath: {AFilePath}", AFilePath);
        return Store.TryDeleteFile(AFilePath, ShortTimeout);
    }

    /// <summary>
    /// Purges prefixes 0 to ASlotMaskPrefixCount - 1; a count of zero or less does nothing.
    /// </summary>
    public void PurgeAll(int ASlotMaskPrefixCount) {
        for (int slotMaskPrefix = 0; slotMaskPrefix < ASlotMaskPrefixCount; slotMaskPrefix++) {
            PurgeFiles(slotMaskPrefix);
        }
    }

    public void PurgeFiles(int ASlotMaskPrefix) {
        Logger.LogTrace(1030000230, "PurgeFiles: ASlotMaskPrefix: {ASlotMaskPrefix}", ASlotMaskPrefix);
        // The result of each delete is not checked, so a file that cannot be deleted in time is
        // left in place and the loop goes on.
        foreach (var slotMaskLeaseFile in EnumerateLicenseFiles(ASlotMaskPrefix).OrderBy(f => f.Extension)) {
            Store.TryDeleteFile(slotMaskLeaseFile.FullName, ShortTimeout);
        }
    }

    public SlotItem? ReadRecord(FileInfo ASlotMaskLeaseFile, int ASlotMaskPrefix, int ASlotMaskItemsMax,
        bool ADontEliminateExpired) {
        Logger.LogTrace(1030000240,
            "ReadRecord: ASlotMaskLeaseFile: {ASlotMaskLeaseFile} ASlotMaskPrefix: {ASlotMaskPrefix} ASlotMaskItemsMax: {ASlotMaskItemsMax} ADontEliminateExpired: {ADontEliminateExpired}",
            ASlotMaskLeaseFile.FullName, ASlotMaskPrefix, ASlotMaskItemsMax, ADontEliminateExpired);
        try {
            // A max of 0 means 999. A negative max turns off the upper bound, because of the
            // slotMaskItemMax >= 0 test below.
            var slotMaskItemMax = (ASlotMaskItemsMax == 0) ? 999 : ASlotMaskItemsMax;
            uint fingerprint = 0;
            int readCountInitial = 0;
            int readCountConfigured = 0;
            int holderOwnerElapsed = 0;
            int holderOwnerOffset = 0;
            string holderOwnerHostName = "";
            string holderOwnerHostLeaseApp = "";
            string holderOwnerUsername = "";
            // This value is kept as timeCurrent. It is compared with elapsed plus offset for
            // expiry and written into the header on rewrite.
            int timeCurrent = LicenseNative.GetErrorCode();
            // The file number is one-based and slotMaskItem is zero-based. For example,
            // "SHARED.000000005" gives 4, which is rejected when the max is 3 because 4 >= 3. A
            // non-numeric extension throws here and ends in the catch below.
            var slotMaskItem = int.Parse(ASlotMaskLeaseFile.Extension.Substring(1)) - 1;
            if ((slotMaskItem < 0) || ((slotMaskItemMax >= 0) && (slotMaskItem >= slotMaskItemMax))) {
                Logger.LogTrace(1030000410, "ReadRecord: slotMaskItem: <0 or >=slotMaskItemsMax");
                return null;
            }

            var existingBinaryData = Store.TryReadFile(ASlotMaskLeaseFile.FullName, ShortTimeout);
            // A missing or empty file leaves every field at its default, so readCountInitial stays
            // 0.
            if ((existingBinaryData != null) && (existingBinaryData.Length != 0)) {
                using var compatMemory = new MemoryStream(existingBinaryData);
                using var compatReader = new BinaryReader(compatMemory);

                var formatVersion = ByteArrayExtensions.ReadUInt32(existingBinaryData, 0);
                // Versions 100 to 102 are accepted only when the value at index 1 is 0, 1 or
                // uint.MaxValue. Each higher version reads the fields of the lower one plus one
                // more string.
                if ((formatVersion == 102u)
                    && ((ByteArrayExtensions.ReadUInt32(existingBinaryData, 1) == 1u)
                        || (ByteArrayExtensions.ReadUInt32(existingBinaryData, 1) == 0u)
                        || (ByteArrayExtensions.ReadUInt32(existingBinaryData, 1) == uint.MaxValue))) {
                    // The reader starts at the beginning of the data, so readCountInitial is the
                    // first Int32, the same bytes that formatVersion was taken from.
                    readCountInitial = compatReader.ReadInt32();
                    readCountConfigured = compatReader.ReadInt32();
                    holderOwnerElapsed = compatReader.ReadInt32();
                    holderOwnerOffset = compatReader.ReadInt32();
                    // This UInt32 is read only to move past it. The next value is the stored
                    // fingerprint, passed through EncodeValue.
                    compatReader.ReadUInt32();
                    fingerprint = EncodeValue(compatReader.ReadUInt32());
                    holderOwnerHostName = BinaryStringReader.ReadString(compatReader);
                    holderOwnerHostLeaseApp = BinaryStringReader.ReadString(compatReader);
                    holderOwnerUsername = BinaryStringReader.ReadString(compatReader);
                    if (!string.IsNullOrEmpty(holderOwnerUsername)) {
                        // For version 102, a non-empty username is appended to the lease app
                        // between two resource strings.
                        holderOwnerHostLeaseApp = string.Concat(holderOwnerHostLeaseApp, ResourceStrings.GetString(7087), holderOwnerUsername,
                            ResourceStrings.GetString(7083));
                    }
                } else if ((formatVersion == 101u)
                    && ((ByteArrayExtensions.ReadUInt32(existingBinaryData, 1) == 1u)
                        || (ByteArrayExtensions.ReadUInt32(existingBinaryData, 1) == 0u)
                        || (ByteArrayExtensions.ReadUInt32(existingBinaryData, 1) == uint.MaxValue))) {
                    readCountInitial = compatReader.ReadInt32();
                    readCountConfigured = compatReader.ReadInt32();
                    holderOwnerElapsed = compatReader.ReadInt32();
                    holderOwnerOffset = compatReader.ReadInt32();
                    compatReader.ReadUInt32();
                    fingerprint = EncodeValue(compatReader.ReadUInt32());
                    holderOwnerHostName = BinaryStringReader.ReadString(compatReader);
                    holderOwnerHostLeaseApp = BinaryStringReader.ReadString(compatReader);
                } else if ((formatVersion == 100u)
                    && ((ByteArrayExtensions.ReadUInt32(existingBinaryData, 1) == 1u)
                        || (ByteArrayExtensions.ReadUInt32(existingBinaryData, 1) == 0u)
                        || (ByteArrayExtensions.ReadUInt32(existingBinaryData, 1) == uint.MaxValue))) {
                    readCountInitial = compatReader.ReadInt32();
                    readCountConfigured = compatReader.ReadInt32();
                    holderOwnerElapsed = compatReader.ReadInt32();
                    holderOwnerOffset = compatReader.ReadInt32();
                    compatReader.ReadUInt32();
                    fingerprint = EncodeValue(compatReader.ReadUInt32());
                    holderOwnerHostName = BinaryStringReader.ReadString(compatReader);
                } else if (formatVersion >= 200u) {
                    readCountInitial = compatReader.ReadInt32();
                } else {
                    // Any other first value is read as the fingerprint itself, followed by one
                    // host-name string.
                    readCountInitial = 0;
                    fingerprint = EncodeValue(compatReader.ReadUInt32());
                    holderOwnerHostName = BinaryStringReader.ReadString(compatReader);
                }
            }
            // In active mode, every file is either kept, rewritten or deleted according to
            // readCountInitial. A delete that fails keeps the record.
            if (!ADontEliminateExpired) {
                if ((readCountInitial == 100) || (readCountInitial == 101) || (readCountInitial == 102)) {
                    if (readCountConfigured == 1) {
                        // Rewrites the header in place and keeps the record. The value written at
                        // index 1 is 0, one of the three values the version checks accept.
                        ByteArrayExtensions.WriteUInt32(existingBinaryData, 1, 0u);
                        ByteArrayExtensions.WriteUInt32(existingBinaryData, 2, (uint)timeCurrent);
                        ByteArrayExtensions.WriteUInt32(existingBinaryData, 3, (uint)Configuration.ClientTolerancePeriod.TotalSeconds);
                        Store.TryWriteFile(ASlotMaskLeaseFile.FullName, existingBinaryData, ShortTimeout);
                    } else if (((holderOwnerOffset == 0) || (holderOwnerOffset > 0) && (holderOwnerElapsed + holderOwnerOffset) < timeCurrent)
                               && Store.TryDeleteFile(ASlotMaskLeaseFile.FullName, ShortTimeout)) {
                        return null;
                    }
                } else if (readCountInitial >= 200) {
                    if (Store.TryDeleteFile(ASlotMaskLeaseFile.FullName, QuickTimeout)) {
                        return null;
                    }
                } else if (Store.TryDeleteFile(ASlotMaskLeaseFile.FullName, ShortTimeout)) {
                    return null;
                }
            }

            // Column returns to the one-based file number. Bin is Legacy for first values below
            // 200, and the fingerprint is given both as the decimal Note and as Size.
            return new SlotItem()
                { Label = ASlotMaskLeaseFile.FullName, Row = ASlotMaskPrefix, Column = slotMaskItem + 1, Bin = (readCountInitial < 200) ? Bin.Legacy : Bin.Current, Code = holderOwnerHostLeaseApp, Note = fingerprint.ToString(), Tag = holderOwnerHostName, Size = fingerprint };
        } catch (Exception exception) {
            Logger.LogError(1030000420, exception, "ReadRecord: ERROR");
        }

        return null;
    }

    /// <summary>
    /// The new file starts with the header from CreateHeaderBytes, and the stream is returned to
    /// the caller to keep or dispose.
    /// </summary>
    public FileStream? CreateFileStream(string AFilePath) {
        byte[] existingBinaryData = CreateHeaderBytes();
        Logger.LogTrace(1030000250, "CreateFileStream: AFilePath: {AFilePath} aExistingBinaryData: {aExistingBinaryData}", AFilePath,
            existingBinaryData);
        return Store.TryWriteFileStream(AFilePath, existingBinaryData, QuickTimeout);
    }

    /// <summary>
    /// The layout is six UInt32 values (200, 0, the LicenseNative value and three zeros) and three
    /// empty strings, each a zero length, 36 bytes in all. Because the first value is 200,
    /// ReadRecord reads such a file as Bin.Current, and an active read tries to delete it with
    /// QuickTimeout.
    /// </summary>
    public byte[] CreateHeaderBytes() {
        using var newMemory = new MemoryStream();
        using (var newWriter = new BinaryWriter(newMemory)) {
            newWriter.Write((uint)200);
            newWriter.Write((uint)0);
            newWriter.Write((uint)LicenseNative.GetErrorCode());
            newWriter.Write(0u);
            newWriter.Write(0u);
            newWriter.Write(0u);
            BinaryStringWriter.WriteString(newWriter, "", -1);
            BinaryStringWriter.WriteString(newWriter, "", -1);
            BinaryStringWriter.WriteString(newWriter, "", -1);
            newWriter.Flush();
        }

        // ToArray still works after the writer has closed newMemory.
        return newMemory.ToArray();
    }

    public bool DeleteFileQuickly(string AFilePath) {
        Logger.LogTrace(1030000260, "DeleteFileQuickly: AFilePath: {AFilePath}", AFilePath);
        return Store.TryDeleteFile(AFilePath, QuickTimeout);
    }

    /// <summary>
    /// DecodeValue is the exact inverse: XOR with the same constant, then rotate left by 5. For
    /// example, EncodeValue(0) is 1951649461, and DecodeValue(1951649461) is 0.
    /// </summary>
    public static uint EncodeValue(uint AUint32) {
        return BitOperations.RotateRight(AUint32, 5) ^ 1951649461u;
    }

    public static uint DecodeValue(uint AUint32) {
        AUint32 ^= 1951649461u;
        return BitOperations.RotateLeft(AUint32, 5);
    }
}

/// <summary>
/// Strings of the lease and licence files: a 32-bit count of UTF-16 characters, then the characters
/// </summary>
public static class BinaryStringReader {
    /// <summary>
    /// A count of zero or less gives "" and reads no further bytes. Otherwise it reads count * 2
    /// bytes of UTF-16LE.
    /// </summary>
    public static string ReadString(BinaryReader AReader) {
        int length = AReader.ReadInt32();
        return length <= 0 ? "" : Encoding.Unicode.GetString(AReader.ReadBytes(length * 2));
    }
}

/// <summary>
/// Writes values in the layouts that BinaryStringReader and fixed-width ASCII fields expect.
/// </summary>
public static class BinaryStringWriter {
    /// <summary>Writes the string as BinaryStringReader reads it, cut to AMaxLength characters unless AMaxLength is negative</summary>
    public static void WriteString(BinaryWriter AWriter, string AText, int AMaxLength) {
        string text = AText ?? "";
        if (AMaxLength >= 0 && text.Length > AMaxLength) {
            text = text.Substring(0, AMaxLength);
        }
        // The length written is the character count after cutting, not the byte count, which
        // matches how ReadString multiplies it by 2.
        AWriter.Write(text.Length);
        AWriter.Write(Encoding.Unicode.GetBytes(text));
    }

    /// <summary>Exactly ALength bytes: the ASCII characters, cut or filled with zeros</summary>
    public static void WriteFixed(BinaryWriter AWriter, string AText, int ALength) {
        var bytes = new byte[ALength];
        // Characters after ALength are dropped and unused bytes stay zero. For example, "AB" with
        // length 4 gives 41 42 00 00. Non-ASCII characters are written as '?' by Encoding.ASCII.
        Encoding.ASCII.GetBytes(AText ?? "", 0, Math.Min((AText ?? "").Length, ALength), bytes, 0);
        AWriter.Write(bytes);
    }

    /// <summary>Exactly ALength bytes, ending with at least one zero</summary>
    public static void WritePadded(BinaryWriter AWriter, string AText, int ALength) {
        string text = AText ?? "";
        // A text of ALength characters or more is cut to ALength - 1, so the last byte is always
        // zero. For example, "ABCD" with length 4 gives "ABC" and one zero byte.
        WriteFixed(AWriter, text.Length >= ALength ? text.Substring(0, ALength - 1) : text, ALength);
    }
}
