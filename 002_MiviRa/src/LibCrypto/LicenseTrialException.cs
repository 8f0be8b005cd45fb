public class LicenseTrialException : LicenseException
{
	public LicenseTrialException(string message)
		: base(message)
	{
		ErrorKind = LicenseEventCode.Trial;
		IsCritical2 = true;
	}
}
