/*
 * Holds a single process-wide LocalizedResources for the PellaRix resources and hands out its
 * ResourceManager for a requested culture.
 */
using System.Globalization;
using System.Resources;

public class ResourceAccessor
{
    private static readonly LocalizedResources<PellaRix.Properties.Resources> resources;

    /// <summary>
    /// Runs once, before first use of the class, passing a name from ResourceStrings, the
    /// assembly's directory, and factories for the resources object and its ResourceManager.
    /// </summary>
    static ResourceAccessor()
    {
        resources = new LocalizedResources<PellaRix.Properties.Resources>(
            ResourceStrings.GetString(9574),
            TypeExtensions.GetAssemblyDirectory(typeof(ResourceAccessor)),
            () => new PellaRix.Properties.Resources(),
            () => PellaRix.Properties.Resources.ResourceManager);
    }

    /// <summary>
    /// Which manager is returned for a culture is left to LocalizedResources.
    /// </summary>
    public static ResourceManager GetResourceManager(CultureInfo culture)
    {
        return resources.GetResourceManager(culture);
    }
}
