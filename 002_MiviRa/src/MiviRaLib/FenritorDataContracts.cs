/*
 * Picks the error text for license details. The details' own text wins only when the code is
 * nonzero, the text is non-empty, and the code is either known or 102.
 */
using System;
using System.Globalization;

public static class ErrorMessageExtensions
{
    public static string GetErrorMessage(this ILicenseDetails details, CultureInfo culture)
    {
        var message = LicenseHelper.GetErrorText(details.DetailCode15, culture, out bool exists);

        if (details.DetailCode15 != 0 && !String.IsNullOrEmpty(details.DetailText5))
        {
            if (exists || (details.DetailCode15 == 102))
                return details.DetailText5;
        }
        return message;
    }
}
