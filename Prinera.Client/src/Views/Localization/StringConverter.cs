/*
 * A one-way value converter that ignores the bound value and returns the localized text for the
 * key given as the converter parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Prinera.Utilities.Localization;

namespace Prinera.Client.Views.Localization
{
    public class StringConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-string parameter yields an empty string instead of a lookup.
            if (parameter == null) return string.Empty;
            if (parameter is string) return LocalizationManager.GetValue((string) parameter);
            return string.Empty;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
