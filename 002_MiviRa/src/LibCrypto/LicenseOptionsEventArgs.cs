using System;

public class LicenseOptionsEventArgs : EventArgs
{
	private readonly ActivationRecord oldOptions;

	private readonly ActivationRecord newOptions;

	public ActivationRecord OldOptions => oldOptions;

	public ActivationRecord NewOptions => newOptions;

	public LicenseOptionsEventArgs(ActivationRecord oldValue, ActivationRecord newValue)
	{
		oldOptions = oldValue;
		newOptions = newValue;
	}
}
