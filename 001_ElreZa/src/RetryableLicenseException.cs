/// <summary>
/// Licence exception for failures that can be retried, tagged with the Kind Denied.
/// </summary>
public class RetryableLicenseException : LicenseException
{
	public RetryableLicenseException(string message)
	: base(message)
	{
		this.Kind = LicenseErrorKind.Denied;
	}
}
