using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using BridaRex.Utils;

namespace BridaRex.Converters
{
    /// <summary>
    /// Turns a text key into its translated text for display in bindings.
    /// </summary>
    public class TranslateRawConverter : BaseConverter, IValueConverter
    {
        private string translateText(string textTranslate)
        {
            return Translator.UATranslate(textTranslate);
        }

        #region IValueConverter Members

        /// <summary>
        /// Translates the given text
        /// </summary>
        /// <param name="value">the value to convert</param>
        /// <param name="parameter"> if parameter is passed it will be used as source instead of value</param>
        /// <returns>the translated text, or an empty string if there is nothing to translate</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays empty when both parameter and value are null or print as empty text, so the
            // binding shows nothing instead of a key.
            String text = "";
            // A non-empty parameter always wins over the bound value, so a fixed key in the
            // binding ignores whatever is bound.
            if (parameter != null && parameter.ToString().Length > 0)
            {
                text = translateText(parameter.ToString());
            }
            else if (value != null && value.ToString().Length > 0)
            {
                text = translateText(value.ToString());
            }
            return text; 
        }

        /// <summary>
        /// No real ConvertBack here, needed for IValueConverter interface
        /// </summary>
        /// <param name="value">the value we got</param>
        /// <returns>the value unchanged</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
        #endregion 

   }

}
