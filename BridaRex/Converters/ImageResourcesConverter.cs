/*
 * Value converters that turn a numeric resource id into an image from ResourceLoader's default
 * instance, either as the image itself or wrapped in a new ImageBrush. The id comes from
 * ConverterParameter; the plain converter falls back to the bound value only when no parameter is
 * set. An id that does not parse as Int32 gives null.
 */
using System;
using System.Windows.Data;
using BridaRex.Utils;
using System.Windows.Media;

namespace BridaRex.Converters
{
    public class ImageResourcesBrushConverter : BaseConverter, System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            
            int id = 0;
            Object result = null;
            
            // This converter requires a ConverterParameter and never reads the bound value.
            if (Int32.TryParse(parameter.ToString(), out id))
            {
                // A new ImageBrush is created per call, so each binding target gets its own brush.
                ImageBrush tmpBrush = new ImageBrush();
                tmpBrush.ImageSource = ResourceLoader.GetDefaultResourceInstance().GetImageFromId(id);
                
                result = tmpBrush;
            }

            return result;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion
    }

    public class ImageResourcesConverter : BaseConverter, System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            int id = 0;
            Object result = null;

            // A non-null parameter wins even when it fails to parse: with parameter "abc" and
            // value 5, the value is never tried and the result is null.
            if (parameter != null)
            {
                if (Int32.TryParse(parameter.ToString(), out id))
                {
                    result = ResourceLoader.GetDefaultResourceInstance().GetImageFromId(id);
                }
            }
            else if (value != null)
            {
                if (Int32.TryParse(value.ToString(), out id))
                {
                    result = ResourceLoader.GetDefaultResourceInstance().GetImageFromId(id);
                }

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
