/*
 * Reports whether a URL's parsed host matches one resource string case-insensitively or another
 * exactly; new Uri throws on a relative or malformed URL.
 */
using System;
using System.Text;

public static class LocalHostChecker
{
    public static bool IsLocalUrl(string url)
    {
        var uri = new Uri(url);
        var host = uri.Host;

        if (string.Compare(host, ResourceStrings.GetString(22036), true) == 0)
        {
            return true;
        }
        return host == ResourceStrings.GetString(22040);
    }
}
