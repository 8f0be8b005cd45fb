public class LicenseLimitException : LicenseException
{
	public LicenseLimitException(string message)
		: base(message)
	{
		ErrorKind = LicenseEventCode.LimitExceeded;
	}
}
