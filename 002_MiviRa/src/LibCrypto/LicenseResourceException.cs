public class LicenseResourceException : LicenseException
{
	private readonly LicenseVisibility resource;

	public LicenseVisibility Resource => resource;

	public LicenseResourceException(string message, LicenseVisibility resourceValue)
		: base(message)
	{
		ErrorKind = LicenseEventCode.ResourceError;
		resource = resourceValue;
	}
}
