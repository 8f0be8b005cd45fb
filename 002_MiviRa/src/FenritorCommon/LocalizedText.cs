/*
 * Looks up a string by key through LocalizedResources' resource manager for the given culture.
 */
using System.Globalization;

public class LocalizedText
{
    public static string GetLocalizedString(CultureInfo ci, string key)
    {
        return LocalizedResources.GetResourceManager(ci).GetString(key);
    }
}
