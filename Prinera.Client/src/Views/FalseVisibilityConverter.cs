using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Prinera.Client.Views
{
    /// <summary>
    /// Binding converter that inverts a bool into visibility: false shows the element, true hides
    /// it with Collapsed, so the hidden element takes no layout space.
    /// </summary>
    public class FalseVisibilityConverter : IValueConverter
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
            // The bound value must be a non-null bool, because the unboxing cast throws for null
            // or any other type.
            return !(bool)value ? Visibility.Visible : Visibility.Collapsed;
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
            // One-way only: a TwoWay binding throws here when the target writes back.
            throw new NotSupportedException();
        }
    }
}
