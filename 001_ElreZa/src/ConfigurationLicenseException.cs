/// <summary>
/// Licence exception for configuration problems, always tagged with the Kind Expired2.
/// </summary>
public class ConfigurationLicenseException : LicenseException
{
	public ConfigurationLicenseException(string message)
	: base(message)
	{
		this.Kind = LicenseErrorKind.Expired2;
	}
}
