using System.Collections.Generic;

/// <summary>
/// The monitor's string table: JSON keys, XML names and messages by id.
/// </summary>
public static class StringTable
{
    private static readonly Dictionary<int, string> Table = new Dictionary<int, string>
    {
        { 38971, "The package is shorter than its header." },
        { 39013, "The signature of the package is not valid." },
        { 39441, "file:///" },
        { 39445, "source" },
        { 39545, "The string is null." },
        { 39809, "Exponent" },
        { 39826, "InverseQ" },
        { 39833, "DP" },
        { 39843, "The key is not an RSA key value." },
        { 39846, "DQ" },
        { 39925, "RSAKeyValue" },
        { 39929, "Modulus" },
        { 40224, "s" },
        { 42028, "hex" },
        { 42035, "The character '" },
        { 42064, "The length is greater than the string." },
        { 42101, "length" },
        { 42109, "The hex string has an odd length." },
        { 42969, "' is not a hex digit." },
        { 43935, "The string is null." },
        { 43981, "The length is greater than the string." },
        { 44024, "length" },
        { 44476, "s" },
    };

    public static string egc(int id)
    {
        return Table[id];
    }

    public static string Get(int id)
    {
        return Table[id];
    }

    public static string GetString(int id)
    {
        return Table[id];
    }
}
