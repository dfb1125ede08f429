/*
 * Multi-binding converter that yields true only when every bound value is a boolean true; any
 * false, null or non-boolean value makes the result false, and converting back is not supported.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace BridaRex.Converters
{
    class MultiEqualsMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool retValor = true;
            // With no values the loop never runs, so an empty binding yields true.
            for (int index = 0; index < values.Count<object>(); index++)
            {
                // The as cast gives null for null or non-bool values, sending them to the else
                // branch and failing the check.
                bool? bValue = values[index] as bool?;
                if (bValue.HasValue)

                {
                    bool? result = bValue as bool?;
                    if (result.GetValueOrDefault() == false && result.HasValue)
                    {
                        retValor = false;
                        break;
                    }
                }
                else
                {
                    retValor = false;
                    break;
                }
            }
            return retValor;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
