/*
 * Declares three license resource kinds, valued 0 to 2 in order.
 */
#nullable disable

namespace PellaRix
{

	public enum LicenseResourceType
	{
		User,
		Printer,
		EOutput
	}
}
