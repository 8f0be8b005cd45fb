using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MiviRa
{
    public partial class StatusMessageVerticalAlignmentConverter : IValueConverter
    {
        // A status message shown under the status text moves the text to the top; without one it stays centred
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, empty or non-string values give Center.
            return string.IsNullOrEmpty(value as string) ? VerticalAlignment.Center : VerticalAlignment.Top;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only, so a TwoWay binding through this converter would throw.
            throw new NotSupportedException();
        }
    }
}
