using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using BridaRex.Utils;
using Svg2Xaml;

namespace BridaRex.Converters
{
    /// <summary>
    /// The resource-id twin of WhiteMarkSvgModifingColorConverter: loads the SVG image with the
    /// given id from the resources and recolours it with the given colour.
    /// </summary>
    public class ImageResourcesSvgModifingColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values are required: the image id first, then the fill colour. Anything else
            // yields null, so the binding shows nothing.
            if (values == null || values.Length != 2 || values[0] == null || values[1] == null)
                return null;
            try
            {
                ResourceLoader.ImageType type;
                // A non-numeric id throws and is logged below. Only a vectorial image in a
                // MemoryStream is recoloured; other images give null.
                MemoryStream stream = ResourceLoader.GetDefaultResourceInstance().GetImageFromId(System.Convert.ToInt32(values[0]), out type) as MemoryStream;
                if (stream == null || type != ResourceLoader.ImageType.Vectorial)
                    return null;
                var bindParams = new Dictionary<string, object>();
                bindParams[SvgReader.CUSTOM_FILL_COLOR] = values[1];
                return SvgReader.Load(stream, bindParams);
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed so that a bad binding gives no image instead of
                // breaking the view.
                Logger.GetLogger().TraceMessage("CONVERTERS_AREA", Logger.LogLevel.Error, "Error converting to svg. {0}", e.Message);
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The converter is one-way only.
            throw new NotSupportedException("Cannot convert back");
        }
    }
}
