using System;
using JaldeVik;
using Properties = ElreZa.Properties;

/// <summary>
/// Extension methods for the license type.
/// </summary>
public static class KeyTypeExtensions
{
	/// <summary>
	/// Gets the localized textual representation of the license type.
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	public static String ToDisplayName(this JaldeVik.KeyType type)
	{
		// Obsolete types still map to their own texts, so stored values keep a readable name.
		switch (type)
		{
			case KeyType.KeyUnknown: return Properties.Resources.LicenseType_Unknown;
			case KeyType.KeyLess: return Properties.Resources.LicenseType_KeyLess;
			case KeyType.KeyFile: return Properties.Resources.LicenseType_KeyFile;
			case KeyType.KeyHasp: return Properties.Resources.LicenseType_KeyHasp;
			case KeyType.KeyNet: return Properties.Resources.LicenseType_KeyNet;
			case KeyType.KeySWKey: return Properties.Resources.LicenseType_KeySWKey;
			case KeyType.KeyUMSS: return Properties.Resources.LicenseType_KeyUMSS;
			case KeyType.KeyTCSrv: return Properties.Resources.LicenseType_KeyTCSrv_Obsolete;
			case KeyType.KeyInternal: return Properties.Resources.LicenseType_KeyInternal_Obsolete;
			case KeyType.KeySDX: return Properties.Resources.LicenseType_KeySDX;
			case KeyType.KeySD: return Properties.Resources.LicenseType_KeySD;
			case KeyType.KeyWeb: return Properties.Resources.LicenseType_KeyWeb;
			// Any value without a case is formatted into the reserved text with its number, so new
			// native values still display.
			default: return String.Format(Properties.Resources.LicenseType_Rsvd, (Int32)type);
		}
	}

	/// <summary>
	/// Retrieves the value indicating if the License Type is server based or not.
	/// </summary>
	/// <param name="licenseType"></param>
	/// <returns></returns>
	public static Boolean IsServerBased(this JaldeVik.KeyType licenseType)
	{
		// Every other type, including values without a member, is not server based.
		switch (licenseType)
		{
			case KeyType.KeyNet:
			case KeyType.KeySD:
			case KeyType.KeyWeb:
				return true;
		}
		return false;
	}
}
