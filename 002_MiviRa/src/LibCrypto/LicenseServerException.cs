public class LicenseServerException : LicenseException
{
	public LicenseServerException(string message)
		: base(message)
	{
		ErrorKind = LicenseEventCode.LicenseServerError;
	}
}
