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

public class UnsupportedResourceTypeException : LicenseException
{
	private readonly PellaRix.LicenseResourceType resourceType;

	public UnsupportedResourceTypeException(string message, PellaRix.LicenseResourceType resourceType)
	: base(message)
	{
		this.Kind = LicenseErrorKind.Invalid;
		this.resourceType = resourceType;
	}

	public PellaRix.LicenseResourceType ResourceType { get { return this.resourceType; } }
}

public class SessionNotFoundException : LicenseException
{
	public SessionNotFoundException(string message)
	: base(message)
	{
		this.Kind = LicenseErrorKind.Unreachable;
	}
}

public class TimestampUpdateException : LicenseException
{
	public TimestampUpdateException(string message)
	: base(message)
	{
		this.Kind = LicenseErrorKind.Forced;
	}
}
