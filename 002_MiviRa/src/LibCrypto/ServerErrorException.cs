public class ServerErrorException : LicenseException
{
	public ServerErrorException(string message)
		: base(message)
	{
		ErrorKind = LicenseEventCode.ServerError;
	}
}
