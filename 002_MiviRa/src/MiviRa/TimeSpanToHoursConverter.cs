/*
 * Shows a TimeSpan as fractional hours in a binding, e.g. 90 minutes becomes 1.5, and parses
 * edited text back into a TimeSpan.
 */
using System.Windows.Data;

namespace MiviRa
{
    public partial class TimeSpanToHoursConverter : IValueConverter
    {
        // A time span shown and edited as a number of hours
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is System.TimeSpan span ? span.TotalHours : 0d;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parses in the binding's culture. Text that cannot be parsed returns UnsetValue, so
            // the source is not updated. Numbers outside TimeSpan's range make FromHours throw.
            return double.TryParse(value?.ToString(), System.Globalization.NumberStyles.Float, culture, out double number)
                ? System.TimeSpan.FromHours(number) : System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
