/// <summary>
/// Base type for license helpers.
/// </summary>
public class LicenseHelperBase
{
}
