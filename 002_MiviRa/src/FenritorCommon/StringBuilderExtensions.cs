/*
 * Runs data-annotation validation on any object and yields each error message; ThrowIfInvalid
 * raises LicenseWrapperException with "Verify() " plus the comma-joined messages.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

public static class ValidationErrorExtensions
{
    public static IEnumerable<string> EnumerateValidationErrors(this object item)
    {
        var context = new ValidationContext(item);
        var results = new List<ValidationResult>();
        // Passing true validates every property's attributes, not only Required ones.
        Validator.TryValidateObject(item, context, results, true);

        foreach (var result in results)
            yield return result.ErrorMessage;
    }

    public static void ThrowIfInvalid(this object item)
    {
        // Validation runs twice here: once for Any, once to build the message.
        if (item.EnumerateValidationErrors().Any())
            throw new LicenseWrapperException("Verify() " + item.EnumerateValidationErrors().Aggregate((a, b) => a + ", " + b));
    }
}
