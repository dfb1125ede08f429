/*
 * Ignores the bound value and returns the converter parameter run through Translator.UATranslate,
 * or null when the parameter is null or empty; ConvertBack passes the value through.
 */
using BridaRex.Utils;
using System;
using System.Windows.Data;

namespace BridaRex.Converters
{
    public class TranslateNullConverter : BaseConverter, IValueConverter
    {
        private string translateText(string textTranslate)
        {
            return Translator.UATranslate(textTranslate);
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string retVal = null;
            if (parameter != null && parameter.ToString().Length > 0)
            {
                // Turns a literal backslash-n written in markup into a real newline before
                // translating, so A\nB becomes two lines.
                string textToTranslate = parameter.ToString().Replace("\\n", "\n");
                retVal = translateText(textToTranslate.ToString());
            }
            return retVal;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
