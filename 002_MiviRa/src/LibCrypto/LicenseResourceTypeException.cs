using PellaRix;

public class LicenseResourceTypeException : LicenseException
{
	private readonly LicenseResourceType resourceType;

	public LicenseResourceType ResourceType => resourceType;

	public LicenseResourceTypeException(string message, LicenseResourceType type)
		: base(message)
	{
		ErrorKind = LicenseEventCode.ResourceError;
		resourceType = type;
	}
}
