/*
 * Multi-binding converter that fills printf-style %d and %s markers in the text at values[0] with
 * values[1], values[2] and so on, in order of appearance. Any exception, such as too few values,
 * is logged and gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Text.RegularExpressions;
using BridaRex.Utils;

namespace BridaRex.Converters
{
    class TranslateMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = "";

            try
            {
                // A non-string first value leaves the result as an empty string.
                string text = values[0] as string;
                int maxLength = 0;

                if (text != null)
                {
                    String regex = "%d|%s";
                    Regex r = new Regex(regex);
                    List<Object> argList = new List<Object>();
                    Match m = r.Match(text);

                    while (m.Success)
                    {
                        // Each pass turns only the first marker into {0} and formats it at once
                        // with the next value. With values ["%s of %d", "3", 10], the text becomes
                        // "3 of %d" and then "3 of 10". Literal braces in the text make
                        // String.Format throw, which also ends in an empty result.
                        text = r.Replace(text, "{0}", 1);
                        maxLength += 1;
                        text = String.Format(text, values[maxLength]);
                        m = r.Match(text);
                    }
                  
                    
                    if (text != null)
                    {
                        result = text;
                    }
                    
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
