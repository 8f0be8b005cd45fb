/*
 * Treats any status from 200 through 299 as success, so 204 is true and 304 is false.
 */
using System.Net;

public static class HttpStatusCodeExtensions
{
    public static bool IsSuccessStatusCode(this HttpStatusCode statusCode)
    {
        int code = (int)statusCode;
        return 200 <= code && code <= 299;
    }
}
