/// <summary>
/// Reports whether a license resource holds any reservation: true only when Reserved is above zero,
/// so zero or negative counts give false.
/// </summary>
public static class PositiveCountExtensions
{
    public static bool HasEntries(this LicenseResource3 source)
    {
        return source.Reserved > 0;
    }
}
