/// <summary>
/// True only when index is in 0..MinVersion-1 and value is in 1..LimitValues[index].
/// </summary>
public static class LimitExtensions
{
	public static bool HasAllowedValue(this ILicenseLimits limits, int index, int value)
	{
		if (0 > index || index >= limits.MinVersion)
		{
			return false;
		}
		return 1 <= value && value <= limits.LimitValues[index];
	}
}
