/*
 * Runs DataAnnotations validation over any object, checking every property attribute because the
 * validateAllProperties flag is true. EnumerateErrors streams each failure message; ThrowIfInvalid
 * turns any failures into one LicenseLoadException.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

public static class ValidationExtensions
{
    public static IEnumerable<string> EnumerateErrors(this object source)
    {
        var validationResults = new List<ValidationResult>();
        var validationContext = new ValidationContext(source);

        Validator.TryValidateObject(source, validationContext, validationResults, true);

        foreach (var validationResult in validationResults)
        {
            yield return validationResult.ErrorMessage;
        }
    }

    public static void ThrowIfInvalid(this object source)
    {
        // EnumerateErrors is a lazy iterator, so Any and Aggregate each run the validation again;
        // Aggregate has no seed and needs at least one message, which Any has just confirmed.
        var validationResults = source.EnumerateErrors();
        if (validationResults.Any())
        {
            throw new LicenseLoadException("Failed validations: " + validationResults.Aggregate((a, b) => a + "; " + b));
        }
    }
}
