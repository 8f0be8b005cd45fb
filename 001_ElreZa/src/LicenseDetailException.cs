/// <summary>
/// Licence exception of kind Unreachable that keeps the given ExceptionCode, read-only, as Context.
/// </summary>
public class LicenseDetailException : LicenseException
{
	private readonly ExceptionCode context;

	public LicenseDetailException(string message, ExceptionCode context)
	: base(message)
	{
		this.Kind = LicenseErrorKind.Unreachable;
		this.context = context;
	}

	public ExceptionCode Context { get { return this.context; } }
}
