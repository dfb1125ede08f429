/*
 * Reads the image file named by the parameter, under the product images path, fully into memory
 * and returns the MemoryStream; no cache is used, so each conversion reads the file again.
 */
using System;
using System.Windows.Data;
using System.IO;

using BridaRex.Utils;

namespace BridaRex.Converters
{
    public class WhiteMarkImageStreamConverter : BaseConverter, IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            string imagePath = parameter as string;
            Object imageSource = null;
            if(imagePath != null)
            {
                try
                {
                    string path = ProductPaths.getImagesPath() + imagePath;
                    FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                    MemoryStream memoryStream = new MemoryStream();
                    fs.CopyTo(memoryStream);
                    // Rewinding lets the consumer read from the first byte; without it the stream
                    // sits at its end and yields nothing.
                    memoryStream.Position = 0;
                    // The stream is not disposed here, so whatever receives it is left to own it.
                    imageSource = memoryStream;
                    fs.Close();
                }
                catch(Exception e)
                {
                    // On a missing or unreadable file the error is logged and null is returned.
                    Logger.GetLogger().TraceMessage("CONVERTERS_AREA", Logger.LogLevel.Error, "Error converting to image whitemark file. Error {0}", e.Message);
                }
            }

            return imageSource;
        }

        public Object ConvertBack(Object value,Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
