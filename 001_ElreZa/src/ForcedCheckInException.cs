/// <summary>
/// Licence exception of kind Forced, with an IsForced flag that is false unless given and can be
/// set afterwards.
/// </summary>
public class ForcedCheckInException : LicenseException
{
	private bool isForced;

	public ForcedCheckInException(bool isForced, string message)
	: base(message)
	{
		this.Kind = LicenseErrorKind.Forced;
		this.IsForced = isForced;
	}

	public ForcedCheckInException(string message)
	: this(false, message)
	{ }

	public bool IsForced { get { return this.isForced; } set { this.isForced = value; } }
}
