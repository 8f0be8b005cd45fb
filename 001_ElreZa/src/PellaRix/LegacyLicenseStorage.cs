using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Keeps legacy license bytes as entries under the BackupHashName section of the StorageFolderName
/// store.
/// </summary>
public class LegacyLicenseStorage : DeferredReportBase, ConfigCommitter
{
    public const string StorageFolderName = "LicenseLegacyServerStorage";

    public const string LockFilesFolderName = "LicenseLegacyLockFiles";

    public const string Separator = "_";

    public const string BackupHashName = "BackupHash";
    public const string BytesName = "Bytes";

    public LegacyLicenseStorage(ConfigStore store, IExpirable clock) : base(store, clock, StorageFolderName) { }

    public virtual byte[] ReadBytes()
    {
        // Every public member calls EnsureSaved before touching Store.
        EnsureSaved();
        // A missing entry yields an empty array, while ReadAllEntries falls back to null.
        return StoreExtensions.GetBytes(Store, BackupHashName, BytesName, ResourceStrings.GetString(6535), () => Array.Empty<byte>());
    }

    public virtual void WriteBytes(byte[] hashBase16)
    {
        EnsureSaved();
        StoreExtensions.SetBytes(Store, BackupHashName, ResourceStrings.GetString(6237), ResourceStrings.GetString(6239), hashBase16);
    }

    public virtual IEnumerable<(string, byte[])> ReadAllEntries()
    {
        EnsureSaved();
        return StoreExtensions.EnumerateBytes(Store, BackupHashName, BytesName, () => null);
    }

    public virtual void WriteEntry(string key, byte[] hashBase16)
    {
        EnsureSaved();
        StoreExtensions.SetBytes(Store, BackupHashName, ResourceStrings.GetString(6395), key, hashBase16);
    }

    public virtual void ClearStorage()
    {
        EnsureSaved();
        Store.Delete(ResourceStrings.GetString(6369));
    }

    #region JsonParsing

    /// <summary>
    /// A single version, BackupHashName, with an empty list of old key fields.
    /// </summary>
    protected override IEnumerable<(string, Func<IEnumerable<(string, string, string)>>)> BuildEntries() =>
    new (string version, Func<IEnumerable<(string keyField, string jsonFieldPath, string value)>> oldKeysFields)[]
    {
            (BackupHashName, Enumerable.Empty<(string keyField, string jsonFieldPath, string value)>
            )
    };
    #endregion

    ConfigStore ConfigCommitter.Context => Store;
}
