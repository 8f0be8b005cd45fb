using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MiviRa
{
    /// <summary>
    /// The bound value must be the element itself, not its text. The result is Visible only when
    /// the element is narrower than it would be without width limits.
    /// </summary>
    public class TrimmedToVisibilityConverter : IValueConverter
    {
        public object Convert(object Value, Type TargetType, object Parameter, CultureInfo Culture)
        {
            // Target element must be a FrameworkElement
            FrameworkElement FE;

            // Null or any non-FrameworkElement gives Collapsed.
            if ((FE = Value as FrameworkElement) == null)
            {
                return Visibility.Collapsed;
            } // if

            // Calculate how "big" the target element wants but constrain way wide as it will go.
            // This simulates a text element with no wrapping and then compares this to how wide
            // it is (Actual).  If wider, text is probably trimmed!
            FE.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            // ActualWidth comes from the last layout pass. The check runs only when the binding
            // updates, not on every resize.
            if (FE.ActualWidth < FE.DesiredSize.Width)
            {
                return Visibility.Visible;
            } // if

            return Visibility.Collapsed;
        } // Convert

        public object ConvertBack(object Value, Type TargetType, object Parameter, CultureInfo Culture)
        {
            throw new NotSupportedException();
        } // ConvertBack
    } // TrimmedToVisibilityConverter
}
