using System;
using System.Collections.Generic;
using System.Linq;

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
        EnsureSaved();
        return StoreExtensions.ReadValue(Store, BytesName, BackupHashName, ResourceStrings.GetString(6535), () => Array.Empty<byte>());
    }

    public virtual void WriteBytes(byte[] hashBase16)
    {
        EnsureSaved();
        StoreExtensions.WriteValue(Store, BackupHashName, ResourceStrings.GetString(6237), ResourceStrings.GetString(6239), hashBase16);
    }

    public virtual IEnumerable<(string, byte[])> ReadAllEntries()
    {
        EnsureSaved();
        return StoreExtensions.ReadValues(Store, BytesName, BackupHashName, () => null);
    }

    public virtual void WriteEntry(string key, byte[] hashBase16)
    {
        EnsureSaved();
        StoreExtensions.WriteValue(Store, BackupHashName, key, ResourceStrings.GetString(6395), hashBase16);
    }

    public virtual void ClearStorage()
    {
        EnsureSaved();
        Store.Delete(ResourceStrings.GetString(6369));
    }

    #region JsonParsing

    protected override IEnumerable<(string, Func<IEnumerable<(string keyField, string jsonFieldPath, string value)>>)> BuildEntries() =>
    new (string version, Func<IEnumerable<(string keyField, string jsonFieldPath, string value)>> oldKeysFields)[]
    {
            ("0", Enumerable.Empty<(string keyField, string jsonFieldPath, string value)>
            ),
            ("1", Enumerable.Empty<(string keyField, string jsonFieldPath, string value)>
            )
    };
    #endregion

    ConfigStore ConfigCommitter.Context => Store;
}
