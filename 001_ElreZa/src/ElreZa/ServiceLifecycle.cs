/// <summary>
/// Holds a license host and a config committer; ApplyChanges first reloads the host with a fixed
/// resource string, then clears the committer's storage.
/// </summary>
public class ServiceLifecycle
{
	public const string DongleProviderSectionName = "CalviVia_0";

	private readonly ILicenseHostAware _host;
	private readonly ConfigCommitter _committer;

	public ServiceLifecycle(ILicenseHostAware host, ConfigCommitter committer)
	{
		_host = host;
		_committer = committer;
	}

	public ILicenseHostAware Host => _host;

	public ConfigCommitter Committer => _committer;

	public void ApplyChanges()
	{
		this.Host.Reload(ResourceStrings.GetString(5710));
		this.Committer.ClearStorage();
	}
}
