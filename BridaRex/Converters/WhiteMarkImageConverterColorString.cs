/*
 * Looks up a SolidColorBrush in the WhiteMarkData color table by the parameter's string and
 * returns its Color as text; the bound value is never read.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

using BridaRex.Utils;

namespace BridaRex.Converters
{
    public class WhiteMarkImageConverterColorString : BaseConverter, IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            Object colorData = null;

            if(parameter != null)
            {
                try
                {
                    SolidColorBrush brushData = GlobalDataModel.Instance.WhiteMarkData.Colors[parameter.ToString()] as SolidColorBrush;
                    if(brushData != null)
                    {
                        colorData = brushData.Color;
                    }
                }
                catch(Exception e)
                {
                    // Exceptions from the lookup are logged, leaving colorData null.
                    Logger.GetLogger().TraceMessage("CONVERTERS_AREA", Logger.LogLevel.Error, "Error converting whitemark brush to color. Error {0}", e.Message);
                }
            }

            // Color.ToString gives the "#AARRGGBB" form, e.g. opaque red becomes "#FFFF0000"; null
            // comes back when there is no parameter, the lookup failed or the brush is not solid.
            return colorData != null ? colorData.ToString() : null;
        }

        public Object ConvertBack(Object value,Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
