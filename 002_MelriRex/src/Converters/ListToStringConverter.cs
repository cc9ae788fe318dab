/*
 * One-way binding converter that shows a list of strings as a single comma-separated string; for
 * example ["1", "2", "A3"] becomes "1, 2, A3".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace MelriRex.Converters
{
    public class ListToStringConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding target must be exactly string, and value must be a List<string>. Any
            // other target throws before the cast is tried.
            if (targetType != typeof(string))
            {
                throw new InvalidOperationException("The target must be a String");
            }

            return string.Join(", ", ((List<string>)value).ToArray());
        }

        /// <summary>
        /// Conversion back to a list is not supported and always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            throw new NotSupportedException();

        }

    }
}
