/*
 * ArityAttribute gives the inclusive id range for a class's diagnostic fields. LicenseToken wraps
 * a string, and Empty holds null.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class ArityAttribute : Attribute
{
	public ArityAttribute(int minCount, int maxCount)
	{
		MinCount = minCount;
		MaxCount = maxCount;
	}

	public int MinCount { get; set; }

	public int MaxCount { get; set; }
}

public struct LicenseToken
{
	private readonly string value;

	public LicenseToken(string value)
	{
		this.value = value;
	}

	public readonly string Value => value;

	public static LicenseToken Empty = new LicenseToken(null);
}
