using System;

public class LicenseOptionsEventArgs : EventArgs
{
	private readonly ILicenseLimits oldOptions;

	private readonly ILicenseLimits newOptions;

	public ILicenseLimits OldOptions => oldOptions;

	public ILicenseLimits NewOptions => newOptions;

	public LicenseOptionsEventArgs(ILicenseLimits oldValue, ILicenseLimits newValue)
	{
		oldOptions = oldValue;
		newOptions = newValue;
	}
}
