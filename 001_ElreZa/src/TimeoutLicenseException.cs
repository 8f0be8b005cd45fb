/// <summary>
/// Licence exception for timeouts, tagged with the Kind Unknown2.
/// </summary>
public class TimeoutLicenseException : LicenseException
{
	public TimeoutLicenseException(string message)
	: base(message)
	{
		this.Kind = LicenseErrorKind.Unknown2;
	}
}
