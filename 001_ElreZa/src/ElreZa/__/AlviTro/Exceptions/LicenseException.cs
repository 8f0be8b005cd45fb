using System;

public abstract class LicenseException : Exception
{
	private LicenseErrorKind kind;
	private bool isRetryable;

	protected LicenseException(string message)
	: base(message)
	{ }

	public LicenseErrorKind Kind { get { return this.kind; } protected set { this.kind = value; } }
	public bool IsRetryable { get { return this.isRetryable; } protected set { this.isRetryable = value; } }
}
