/*
 * Loads an SVG file from the product images folder as a drawing, with its fill color replaced by a
 * bound color, for use in multi-bindings. Convert expects a relative path string and a color
 * value; it opens the file and passes the color to SvgReader under its custom fill key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using BridaRex.Utils;
using Svg2Xaml;

namespace BridaRex.Converters
{
    public class WhiteMarkSvgModifingColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            String Emptyresult = "";

            try
            {
                if (values.Length == 2 && values[0] != null && values[1] != null)
                {
                    try
                    {
                        String pathImage = values[0] as String;

                        // A first value that is not a string becomes null here and falls through
                        // to the null result.
                        if (pathImage != null)
                        {
                            object color = values[1];

                            object svgVV;
                            // The file name is appended to the images path by plain string
                            // concatenation, not Path.Combine.
                            using (var stream = new FileStream(ProductPaths.getImagesPath() + pathImage, FileMode.Open, FileAccess.Read))
                            {
                                var bindParams = new Dictionary<string, object>();
                                bindParams[SvgReader.CUSTOM_FILL_COLOR] = color;
                                // Loading happens inside the using block, so the file is closed
                                // only after parsing finishes.
                                svgVV = SvgReader.Load(stream,bindParams);
                            }

                            return svgVV;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.GetLogger().TraceMessage("CONVERTERS_AREA", Logger.LogLevel.Error, "Error converting to svg. {0}", e.Message);
                    }
                }
    
                return null;
            }
            catch (Exception ex)
            {
                // A null values array fails at the Length check and ends here, yielding an empty
                // string rather than null.
                Logger.GetLogger().TraceMessage("CONVERTERS_AREA", Logger.LogLevel.Critical, ex.Message);
            }


            return Emptyresult;

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
