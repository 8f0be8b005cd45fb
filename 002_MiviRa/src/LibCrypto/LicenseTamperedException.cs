public class LicenseTamperedException : LicenseException
{
	public LicenseTamperedException(string message)
		: base(message)
	{
		ErrorKind = LicenseEventCode.Tampered;
	}
}
