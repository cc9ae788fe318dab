/*
 * Supplies WPF binding converters that show and parse values in the current controller's units,
 * format decimals as currency, and turn objects into strings. The unit converters read
 * CurrentUnits on each call, so the text follows whichever controller is current.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Globalization;
using Geom;
using Framework;

namespace MelriRex.Converters
{
    /// <summary>
    /// Shows a Pnt as text in the current units and parses text back into a Pnt.
    /// </summary>
    class PntToCurrentUnitsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            Pnt pnt = (Pnt)value;

            return pnt.ToString(CadFramework.CurrentController.CurrentUnits);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            Pnt pnt;

            // Text that fails to parse produces no value, so the source keeps its coordinate.
            if (!Pnt.TryParse(value.ToString(), CadFramework.CurrentController.CurrentUnits, out pnt))
                return DependencyProperty.UnsetValue;

            return pnt;
        }
    }

    /// <summary>
    /// Both directions produce the value's ToString text, and null passes through as null.
    /// </summary>
    class ObjectToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            return value.ToString();
        }
    }

    /// <summary>
    /// Formats a decimal as currency, keeping only its significant decimal places: 12.50 becomes
    /// "12.5" under G29, one digit follows the dot, so format C1 is used; 3 gives "3" and C0.
    /// </summary>
    class StringToCurrencyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string toParse = String.Format("{0:G29}", (decimal)value);
            // With no '.', the value is whole and gets no decimal places.
            int decimalPlaces = toParse.IndexOf('.') < 0 ? 0 : toParse.Substring(toParse.IndexOf('.') + 1).Length;
            string format = "{0:C" + decimalPlaces + "}";

            return String.Format(format, System.Convert.ToDecimal(toParse));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows an integer coordinate in the current units and parses text back into an integer.
    /// </summary>
    class UnitToCurrentUnitsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            int units = (int)value;
            return UnitFuncs.ToString(units, CadFramework.CurrentController.CurrentUnits);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // The text is read in whatever units the current controller uses at the moment of
            // editing.
            int retVal = UnitFuncs.Parse(value.ToString(), CadFramework.CurrentController.CurrentUnits);
            return retVal;
        }
    }
}
