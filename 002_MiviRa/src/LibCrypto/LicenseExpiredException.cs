public class LicenseExpiredException : LicenseException
{
	private bool isRetryable;

	public bool IsRetryable
	{
		get
		{
			return isRetryable;
		}
		set
		{
			isRetryable = value;
		}
	}

	public LicenseExpiredException(bool retryable, string message)
		: base(message)
	{
		ErrorKind = LicenseEventCode.Expired;
		IsRetryable = retryable;
	}

	public LicenseExpiredException(string message)
		: this(false, message)
	{
	}
}
