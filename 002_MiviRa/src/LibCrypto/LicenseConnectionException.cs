public class LicenseConnectionException : LicenseException
{
	public LicenseConnectionException(string message)
		: base(message)
	{
		ErrorKind = LicenseEventCode.ConnectionError;
	}
}
