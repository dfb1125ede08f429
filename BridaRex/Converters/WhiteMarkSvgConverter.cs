/*
 * Loads the SVG file named by the parameter through SvgReader.Load and returns the result, caching
 * it in WhiteMarkData under the parameter path; the bound value is ignored.
 */
using System;
using System.Windows.Data;
using System.IO;
using Svg2Xaml;

using BridaRex.Utils;

namespace BridaRex.Converters
{
    public class WhiteMarkSvgConverter : BaseConverter, IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            string imagePath = parameter as string;
            Object imageSource = null;
            if(imagePath != null)
            {
                try
                {
                    // A cache hit returns the stored object and skips loading.
                    imageSource = GlobalDataModel.Instance.WhiteMarkData.GetImageFromCache(imagePath);

                    if(imageSource == null)
                    {
                        // The using block closes the file even when Load throws.
                        using (FileStream fs = new FileStream(ProductPaths.getImagesPath() + imagePath, FileMode.Open, FileAccess.Read))
                        {
                            imageSource = SvgReader.Load(fs);

                            // Caching happens only after a successful load, so a failed load
                            // stores nothing and the next conversion tries the file again.
                            GlobalDataModel.Instance.WhiteMarkData.AddImageToCache(imagePath, imageSource);
                        }
                    }
                }
                catch(Exception e)
                {
                    // Failures are logged and null is returned unless a cached value was already
                    // found.
                    Logger.GetLogger().TraceMessage("CONVERTERS_AREA", Logger.LogLevel.Error, "Error converting to whitemark svg file. Error {0}", e.Message);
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
