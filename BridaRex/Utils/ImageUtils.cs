/*
 * Builds a new solid brush that keeps a brush's red, green and blue channels and replaces its
 * alpha, returning null when the brush is null.
 */
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;

namespace BridaRex.Utils
{
    public class ImageUtils
    {

        /// <summary>
        /// Change alpha color count in color process
        /// </summary>
        public static Brush SetAlphaToBrush(byte alpha, Brush brush)
        {
            if (brush != null)
            {
                byte a = ((Color)brush.GetValue(SolidColorBrush.ColorProperty)).A;
                byte g = ((Color)brush.GetValue(SolidColorBrush.ColorProperty)).G;
                byte r = ((Color)brush.GetValue(SolidColorBrush.ColorProperty)).R;
                byte b = ((Color)brush.GetValue(SolidColorBrush.ColorProperty)).B;
                // Example: alpha 128 applied to opaque red (A 255, R 255, G 0, B 0) gives a new
                // brush with A 128, R 255, G 0, B 0; the input brush is left unchanged.
                return new SolidColorBrush(Color.FromArgb(alpha, r, g, b));
            }
            return null;
        }
    }
}
