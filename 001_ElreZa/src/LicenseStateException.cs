/// <summary>
/// Licence exception of kind Unreachable that keeps, read-only, the ErrorKind state and the
/// ActivationRecord it was raised for.
/// </summary>
public class LicenseStateException : LicenseException
{
	private readonly ErrorKind state;
	private readonly ActivationRecord request;

	public LicenseStateException(string message, ErrorKind state, ActivationRecord request)
	: base(message)
	{
		this.Kind = LicenseErrorKind.Unreachable;
		this.state = state;
		this.request = request;
	}

	public ErrorKind State { get { return this.state; } }
	public ActivationRecord Request { get { return this.request; } }
}
