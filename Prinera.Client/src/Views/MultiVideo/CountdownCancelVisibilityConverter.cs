/*
 * Maps a countdown number to Hidden at 1 or below and Visible above; converting back always
 * returns 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Prinera.Client.Views.MultiVideo
{
  public class CountdownCancelVisibilityConverter : IValueConverter
  {
    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      // The value must be a boxed int, or the cast throws.
      int i = ( int ) value;
      return i <= 1 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      return 0;
    }
  }
}
