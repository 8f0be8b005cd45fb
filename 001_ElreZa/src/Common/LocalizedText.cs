/*
 * Looks up a localized string by key for a culture through ResourceAccessor's shared resource
 * manager.
 */
using System.Globalization;

public class LocalizedText
{
    public static string GetLocalized(CultureInfo culture, string key)
    {
        return ResourceAccessor.GetResourceManager(culture).GetString(key);
    }
}
