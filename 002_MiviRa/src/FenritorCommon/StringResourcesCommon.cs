/*
 * Keeps one shared LocalizedResourceModel built from the default locale,
 * TypeExtensions.GetAssemblyDirectory and resource factories, and returns its manager per culture.
 */
using System.Globalization;

public class LocalizedResources
{
    private static readonly LocalizedResourceModel<PellaRix.Properties.Resources> rs = new(Localization.DefaultLocale, TypeExtensions.GetAssemblyDirectory(typeof(LocalizedResources)), () => new PellaRix.Properties.Resources(), () => PellaRix.Properties.Resources.ResourceManager);

    public static System.Resources.ResourceManager GetResourceManager(CultureInfo ci)
    {
        return rs.GetResourceManager(ci);
    }
}
