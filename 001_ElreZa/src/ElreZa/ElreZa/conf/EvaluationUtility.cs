using System;
using System.Reflection;
using Properties = ElreZa.Properties;

/// <summary>
/// License version utility methods.
/// </summary>
public static class LicenseVersionCheck
{
	/// <summary>
	/// Current running version.
	/// </summary>
	public static Version CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version;

	/// <summary>
	/// Oldest version allowed to use a license.
	/// </summary>
	public static Version MinimumVersion = new Version("25.0");

	/// <summary>
	/// Gets value indicating whether the current license state allows the use of a license.
	/// </summary>
	public static Boolean IsLicensed
	{
		get
		{
			switch (ServiceSettings.Instance.Mode)
			{
				case LicenseState.KeyFile:
				case LicenseState.KeyHasp:
				case LicenseState.KeyUMSS:
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Gets value indicating whether this version can be used to define a License.
	/// </summary>
	/// <param name="licenseVersion"></param>
	/// <returns></returns>
	public static Boolean IsVersionSupported(String licenseVersion)
	{
		// Unlicensed modes reject every version, whatever the string holds.
		return IsLicensed && GetVersion(licenseVersion) >= MinimumVersion;
	}

	/// <summary>
	/// Parse the specified string of numbers to create a System.Version value.
	/// </summary>
	/// <param name="versions"></param>
	/// <returns></returns>
	private static Version GetVersion(String versions)
	{
		Version version;
		// The given string is tried first, then the running version; if neither parses, the
		// running version is returned.
		String[] value = new String[] { versions, CurrentVersion.ToString() };
		for (Int32 i = 0; i < value.Length; i++)
		{
			String item = value[i];
			try
			{
				String buffer = item;
				if (String.IsNullOrWhiteSpace(buffer))
				{
					// Blank input returns the resource version at once, without trying the running
					// version.
					return new Version(Properties.Resources.VersionAssimption);
				}
				if (buffer.IndexOf('.') < 0)
				{
					// A bare number such as "25" becomes "25.0" so Version can parse it.
					buffer += ".0";
				}
				version = new Version(buffer);
				// Short majors are offset and unset parts become 0: "25.0" gives 2025.0.0.0.
				if (version.Major < 2000)
				{
					version = new Version(2000 + version.Major
										, Math.Max(version.Minor, 0)
										, Math.Max(version.Build, 0)
										, Math.Max(version.Revision, 0));
				}
				return version;
			}
			catch { }
		}
		return CurrentVersion;
	}
}
