/*
 * Cuts strings, decodes hexadecimal text into bytes, and splits text with an escape character.
 * Left and Right reject a null string or a length past the end with ArgumentException. Truncate
 * returns short, null or empty input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class StringExtensions
{
    public static string Truncate(this string s, int maxLength)
    {
        if (string.IsNullOrEmpty(s) || s.Length <= maxLength)
        {
            return s;
        }

        // A negative maxLength reaches Substring, which throws ArgumentOutOfRangeException.
        return s.Substring(0, maxLength);
    }

    public static string Left(this string s, int length)
    {
        if (s == null)
        {
            throw new ArgumentException(StringTable.egc(39545), StringTable.egc(40224));
        }

        if (length > s.Length)
        {
            throw new ArgumentException(StringTable.egc(43981), StringTable.egc(44024));
        }

        return s.Substring(0, length);
    }

    public static string Right(this string s, int length)
    {
        if (s == null)
        {
            throw new ArgumentException(StringTable.egc(43935), StringTable.egc(44476));
        }

        if (length > s.Length)
        {
            throw new ArgumentException(StringTable.egc(42064), StringTable.egc(42101));
        }

        // Right("abcdef", 2) calls Substring(4) and returns "ef".
        return s.Substring(s.Length - length);
    }

    public static byte[] FromHex(this string hex)
    {
        if (hex.Length % 2 != 0)
        {
            throw new ArgumentException(StringTable.egc(42109), StringTable.egc(42028));
        }

        byte[] result = new byte[hex.Length / 2];
        for (int i = 0; i < result.Length; i++)
        {
            // The first character of each pair is the high nibble, so "1aF0" gives 0x1A and 0xF0.
            // A non-hex character throws InvalidOperationException from HexDigitValue.
            result[i] = (byte)((HexDigitValue(hex[2 * i]) << 4) | HexDigitValue(hex[2 * i + 1]));
        }

        return result;
    }

    public static IEnumerable<string> Split(this string source, char separator, char escape)
    {
        // As an iterator, this method runs nothing until it is enumerated, so the null check
        // throws on the first MoveNext rather than at the call.
        if (source == null)
        {
            throw new ArgumentNullException(StringTable.egc(39445));
        }

        StringBuilder builder = new StringBuilder();
        bool escaped = false;

        foreach (char c in source)
        {
            if (escaped)
            {
                builder.Append(c);
                escaped = false;
            }
            else if (c == escape)
            {
                // The escape character is dropped and the next character is kept as a literal,
                // even a separator. With ',' and '\', "a\,b,c" yields "a,b" and "c".
                escaped = true;
            }
            else if (c != separator)
            {
                builder.Append(c);
            }
            else
            {
                yield return builder.ToString();
                builder.Clear();
            }
        }

        // An empty source yields nothing. "a," yields "a" and an empty string, and "a,,b" keeps
        // the empty middle part.
        if (builder.Length > 0 || (source.Length > 0 && source[source.Length - 1] == separator))
        {
            yield return builder.ToString();
        }
    }

    private static int HexDigitValue(char c)
    {
        if ('0' <= c && c <= '9')
        {
            return c - '0';
        }

        if ('A' <= c && c <= 'F')
        {
            return 10 + c - 'A';
        }

        if ('a' <= c && c <= 'f')
        {
            return 10 + c - 'a';
        }

        throw new InvalidOperationException($"{StringTable.egc(42035)}{c}{StringTable.egc(42969)}");
    }
}
