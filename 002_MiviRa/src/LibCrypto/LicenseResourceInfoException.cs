public class LicenseResourceInfoException : LicenseException
{
	private readonly LicenseLevel serverInfo;

	private readonly ILicenseLimits licenseOptions;

	public LicenseLevel ServerInfo => serverInfo;

	public ILicenseLimits LicenseOptions => licenseOptions;

	public LicenseResourceInfoException(string message, LicenseLevel level, ILicenseLimits limits)
		: base(message)
	{
		ErrorKind = LicenseEventCode.ResourceError;
		serverInfo = level;
		licenseOptions = limits;
	}
}
