using System;

public class LicenseWrapperException : Exception
{
	public LicenseWrapperException(string message)
		: base(message)
	{
	}
}
