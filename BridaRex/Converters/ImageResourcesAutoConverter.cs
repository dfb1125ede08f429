using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using BridaRex.Utils;
using System.IO;
using Svg2Xaml;

namespace BridaRex.Converters
{
    /// <summary>
    /// This class is a value converter designed for image resource ids.
    /// Returns the image of the resource, vectorial images are loaded as a Drawing object
    /// </summary>
    public class ImageResourcesAutoConverter : BaseConverter, IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Gets the image for an image resource id
        /// </summary>
        /// <param name="value">the value to convert</param>
        /// <returns>the image of the resource, or null if it can not be loaded</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int id = 0;

            // Any value whose text is not a whole number, such as "12a" or "3.5", gives null
            // without calling the resource loader.
            if (value == null || !(Int32.TryParse(value.ToString(), out id)))
                return null;

            try
            {
                ResourceLoader.ImageType type;
                Object image = ResourceLoader.GetDefaultResourceInstance().GetImageFromId(id, out type);

                if (type == ResourceLoader.ImageType.Vectorial)
                {
                    // Vector images come back as a stream; if it is not a MemoryStream this is
                    // null and the reader's failure is logged below.
                    Stream stream = image as MemoryStream;
                    return SvgReader.Load(stream, null);
                }
                else
                {
                    // Non-vector images are returned as the loader gave them, with no conversion.
                    return image;
                }

            }
            catch (Exception ex)
            {
                // Logs the id, which is still zero if the failure happened before parsing
                // succeeded is impossible here, so it is the parsed id.
                Utils.Logger.GetLogger().TraceMessage("CONVERTERS_AREA",
                    Logger.LogLevel.Error, "ImageResourcesAutoConverter error for id={0}. {1}", id, ex.Message);
            }

            return null;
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

        #endregion IValueConverter Members
    }
}
