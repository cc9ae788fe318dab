using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MelriRex.Converters
{
    /// <summary>
    /// Shows an error mark only while there is error text: an empty or null string gives Collapsed.
    /// </summary>
    public class ErrorToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
