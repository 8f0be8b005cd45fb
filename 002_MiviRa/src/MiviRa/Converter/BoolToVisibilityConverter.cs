using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MiviRa
{
    /// <summary>
    /// Converts bool values into visibility values. IfFalse
    /// sets the Visibility value if bool is set to false. IfTrue 
    /// sets the Visibility value if the bool value is set to true.
    /// 
    /// Example:
    /// IfFalse = Visibility.Collapsed;
    /// IfTrue = Visibility.Visible
    /// then sets the Visibility.Collapsed if the bool value is set to false,
    /// if the bool value is set to true, the Visibility.Visible
    /// value is set.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The visibility value used for false.
        /// </summary>
        private Visibility falseVisibility = Visibility.Hidden;

        /// <summary>
        /// Represents the visibility value which is set if 
        /// a visibility bool value is set to false.
        /// </summary>
        public Visibility IfFalse
        {
            // Defaults to Hidden, so a false value still reserves layout space unless IfFalse is
            // set to Collapsed.
            get { return falseVisibility; }
            set { falseVisibility = value; }
        }

        /// <summary>
        /// Represents the visibility value which is set if 
        /// a visibility bool value is set to true.
        /// </summary>
        public Visibility IfTrue { get; set; } = Visibility.Visible;

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value">A visibility value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Never returns.</returns>
        public object ConvertBack(object value, Type targetType, 
            object parameter, CultureInfo culture)
        {
            // Only one-way bindings can use this converter; a TwoWay or OneWayToSource binding
            // throws here as soon as the target changes.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Converts a bool value into IfTrue or IfFalse.
        /// </summary>
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Any value that is not a boxed true yields IfFalse. This includes null, a string and
            // an unset binding value.
            return value is bool flag && flag ? IfTrue : IfFalse;
        }

    }
}
