/// <summary>
/// Deferred report storage under the key LicenseServerStorage that exposes its base store through
/// ILicenseServerStorage.
/// </summary>
public class LicenseServerStorage : DeferredReportBase, ILicenseServerStorage
{
	public const string StorageKey = "LicenseServerStorage";

	public LicenseServerStorage(ConfigStore store, IExpirable clock)
	: base(store, clock, StorageKey)
	{ }

	ConfigStore ILicenseServerStorage.Store { get { return base.Store; } }
}
