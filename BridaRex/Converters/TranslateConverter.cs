/*
 * Translates display text through Translator.UATranslate, taking the text from ConverterParameter
 * when that is non-empty and otherwise from the bound value.
 */
using System;
using System.Windows.Data;

namespace BridaRex.Converters
{
    public class TranslateConverter : BaseConverter, System.Windows.Data.IValueConverter
    {

        private String translateText(String textTranslate)
        {
            return Utils.Translator.UATranslate(textTranslate);
        }
        #region IValueConverter Members

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // When both inputs are null or empty, the result is an empty string rather than null.
            String result = "";

            if (parameter != null && parameter.ToString().Length > 0)
            {
                // Literal backslash-n pairs become real newlines before lookup, so "A\nB" as typed
                // in an attribute is translated as two lines.
                string textToTranslate = parameter.ToString().Replace("\\n", "\n");
                result = translateText(textToTranslate.ToString());
            }
            else if (value != null && value.ToString().Length > 0)
            {
                string textToTranslate = value.ToString().Replace("\\n", "\n");
                result = translateText(textToTranslate.ToString());
            }

            return result;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
