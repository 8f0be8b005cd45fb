public class LicenseSignatureException : LicenseException
{
	public LicenseSignatureException(string message)
		: base(message)
	{
		ErrorKind = LicenseEventCode.InvalidSignature;
	}
}
