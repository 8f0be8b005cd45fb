/*
 * One-way converter that reads the bound value as a date, treats it as UTC and shows it in local
 * time.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MiviRa
{
    public class UtcToLocalTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // DateTime.Parse uses the current culture and throws FormatException on unparsable
            // text. The value must be non-null. SpecifyKind replaces whatever kind was parsed with
            // Utc before converting.
            return DateTime.SpecifyKind(DateTime.Parse(value.ToString()), DateTimeKind.Utc).ToLocalTime();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
