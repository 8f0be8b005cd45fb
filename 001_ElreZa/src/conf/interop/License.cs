using System;
using JaldeVik;
using Properties = ElreZa.Properties;

/// <summary>
/// Extension methods for the key status.
/// </summary>
public static class KeyStatusExtensions
{
	/// <summary>
	/// Retrieves the human readable text matching the enum value.
	/// </summary>
	/// <returns></returns>
	public static String ToDisplayText(this JaldeVik.KeyStatus value)
	{
		switch (value)
		{
			case KeyStatus.Unknown: return Properties.Resources.KeyStatus_Unknown;
			case KeyStatus.Failed: return Properties.Resources.KeyStatus_Failed;
			case KeyStatus.Trial: return Properties.Resources.KeyStatus_Trial;
			case KeyStatus.Active: return Properties.Resources.KeyStatus_Active;
			case KeyStatus.Expired: return Properties.Resources.KeyStatus_Expired;
			case KeyStatus.Abort: return Properties.Resources.KeyStatus_Abort;
			case KeyStatus.ExpiredTrial: return Properties.Resources.KeyStatus_ExpiredTrial;
			// Any value without a case is formatted into the reserved text with its number, so
			// unknown native statuses still produce a string.
			default: return String.Format(Properties.Resources.KeyStatus_Rsvd, (Int32)value);
		}
	}
}
