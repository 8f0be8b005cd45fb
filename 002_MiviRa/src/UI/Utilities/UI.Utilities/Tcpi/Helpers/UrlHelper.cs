using System;

public static class LocalHostChecker
{
    /// <summary>
    /// Checks if URI is localhost
    /// </summary>
    public static bool IsLocalUrl(string uri)
    {
        // Throws UriFormatException for relative or malformed input. The host is compared
        // case-insensitively with the first name and exactly with the second.
        var urlObj = new Uri(uri);
        var host = urlObj.Host;

        return (string.Compare(host, StringTable.Get(39577), true) == 0 ||
                host == StringTable.Get(39606));
    }
}
