using System;

public abstract class LicenseException : Exception
{
	private LicenseEventCode errorKind;

	private bool isCritical;

	public LicenseEventCode ErrorKind
	{
		get
		{
			return errorKind;
		}
		protected set
		{
			errorKind = value;
		}
	}

	public bool IsCritical2
	{
		get
		{
			return isCritical;
		}
		protected set
		{
			isCritical = value;
		}
	}

	protected LicenseException(string message)
		: base(message)
	{
	}
}
