using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MiviRa
{
    public partial class StatusMessageVerticalAlignmentConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
