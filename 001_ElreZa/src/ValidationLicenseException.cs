/// <summary>
/// Licence exception for failed validation, tagged with the Kind Invalid.
/// </summary>
public class ValidationLicenseException : LicenseException
{
	public ValidationLicenseException(string message)
	: base(message)
	{
		this.Kind = LicenseErrorKind.Invalid;
	}
}
