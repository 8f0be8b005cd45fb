/*
 * Read-only view over a LicenseInfo that passes its code, title and path straight through and maps
 * the code to a category string.
 */
using System;

public class LicenseInfoView
{
	protected LicenseInfo info;

	public LicenseInfoView(LicenseInfo info)
	{
		this.info = info;
	}

	public string Code => this.info.Code;

	public string Title => this.info.Title;

	public string Path => this.info.Path;

	public string Category
	{
		get
		{
			string code = Code;
			if (code == ResourceStrings.GetString(5784))
				return ResourceStrings.GetString(5450);
			if (code == ResourceStrings.GetString(5487))
				return ResourceStrings.GetString(5404);
			// A code other than the two recognised ones throws, and the code itself is placed in
			// the message.
			throw new InvalidOperationException(ResourceStrings.GetString(778) + Code + ResourceStrings.GetString(976));
		}
	}
}
