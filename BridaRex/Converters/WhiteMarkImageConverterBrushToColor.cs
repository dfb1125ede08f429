/*
 * Returns the Color of a SolidColorBrush. With a parameter, the brush is looked up by that key in
 * the WhiteMarkData color table and the bound value is ignored; without one, the bound value
 * itself is used.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

using BridaRex.Utils;

namespace BridaRex.Converters
{
    public class WhiteMarkImageConverterBrushToColor : BaseConverter, IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            Object colorData = null;

            if(parameter != null)
            {
                try
                {
                    // The key is parameter.ToString(); a brush that is not a SolidColorBrush
                    // becomes null through the cast, so the result stays null.
                    SolidColorBrush brushData = GlobalDataModel.Instance.WhiteMarkData.Colors[parameter.ToString()] as SolidColorBrush;
                    if(brushData != null)
                    {
                        colorData = brushData.Color;
                    }
                }
                catch(Exception e)
                {
                    // Exceptions from the lookup are logged and the result stays null.
                    Logger.GetLogger().TraceMessage("CONVERTERS_AREA", Logger.LogLevel.Error, "Error converting whitemark brush to color. Error {0}", e.Message);
                }
            }
            else
            {
                // Any other value, such as a gradient brush, gives null.
                if(value != null && value is System.Windows.Media.SolidColorBrush)
                {
                    SolidColorBrush brushData = value as SolidColorBrush;

                    if(brushData != null)
                        colorData = brushData.Color;
                }
            }

            return colorData;
        }

        public Object ConvertBack(Object value,Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
