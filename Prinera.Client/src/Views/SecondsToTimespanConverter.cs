using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Prinera.Client.Views
{
    /// <summary>
    /// Formats a count of seconds as hh:mm:ss, so 3725.0 becomes "01:02:05".
    /// </summary>
    public class SecondsToTimespanConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double; an int or null makes the cast throw. hh is only
            // the hours component, so 90000 seconds (25 h) shows as "01:00:00". Custom TimeSpan
            // formats print no sign, so -5 shows as "00:00:05".
            return TimeSpan.FromSeconds((double) value).ToString("hh\\:mm\\:ss");
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: writing back through this converter throws.
            throw new NotSupportedException();
        }
    }
}
