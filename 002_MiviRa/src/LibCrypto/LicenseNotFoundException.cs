public class LicenseNotFoundException : LicenseException
{
	public LicenseNotFoundException(string message)
		: base(message)
	{
		ErrorKind = LicenseEventCode.NotFound;
	}
}
