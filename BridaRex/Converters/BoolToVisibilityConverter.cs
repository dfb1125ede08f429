/*
 * Maps a bound value to Visibility: anything converting to true shows the element, while false or
 * null collapses it; ConvertBack reverses this, treating only Visible as true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace BridaRex.Converters
{
    public class BoolToVisibilityConverter : BaseConverter, IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility retVale = Visibility.Visible;
            if (value != null)
            {
                bool tildao = System.Convert.ToBoolean(value);
                if (!tildao)
                    retVale = Visibility.Collapsed;
            }
            else
                retVale = Visibility.Collapsed;
            return retVale;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool retVale = true;
            // Parses the value's text as a Visibility name, so both Hidden and Collapsed come back
            // as false.
            Visibility check = (Visibility)Enum.Parse(typeof(Visibility), value.ToString());
            if (check != Visibility.Visible)
                retVale = false;
            return retVale;
        }
        #endregion
    }

}
