/*
 * Multi-binding converter that shortens the string in values[0] to the length in values[1] through
 * StringUtils.Trimming, passing false as the third argument. A non-string first value gives an
 * empty string.
 */
using System;
using System.Windows.Data;
using BridaRex.Utils;

namespace BridaRex.Converters
{
    class TrimmingConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "";

            try
            {
                string text = values[0] as string;
                // Convert.ToInt32 turns a null length into 0 and accepts numeric strings such as
                // "20". A value it cannot convert, or an array with fewer than two items, throws
                // and is logged.
                int maxLength = System.Convert.ToInt32(values[1]);

                if (text != null)
                {
                    result = StringUtils.Trimming(text, maxLength, false);
                }
            }
            catch (Exception e)
            {
                Logger.GetLogger().TraceMessage(Logger.CONVERTERS_AREA, Logger.LogLevel.Critical, e.Message);
            }

            return result;
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
