/*
 * Shows a TimeSpan as fractional seconds in a binding, e.g. 1.5 seconds, and parses edited text
 * back. Non-TimeSpan input displays as 0.
 */
using System.Windows.Data;

namespace MiviRa
{
    public partial class TimeSpanToSecondsConverter : IValueConverter
    {
        // A time span shown and edited as a number of seconds
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is System.TimeSpan span ? span.TotalSeconds : 0d;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parses in the binding's culture. Text that cannot be parsed returns UnsetValue, so
            // the source keeps its value. Numbers outside TimeSpan's range make FromSeconds throw.
            return double.TryParse(value?.ToString(), System.Globalization.NumberStyles.Float, culture, out double number)
                ? System.TimeSpan.FromSeconds(number) : System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
