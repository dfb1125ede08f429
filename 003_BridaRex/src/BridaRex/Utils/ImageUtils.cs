/*
 * Builds a new solid brush that keeps an existing brush's red, green and blue but takes the given
 * alpha; a null brush gives null.
 */
using System.Windows.Media;

namespace BridaRex.Utils
{
	public class ImageUtils
	{
		public static Brush SetAlphaToBrush(byte alpha, Brush brush)
		{
			Brush brush2 = null;
			if (brush != null)
			{
				// Each channel is read from the brush's Color dependency property.
				byte a = ((Color)brush.GetValue(SolidColorBrush.ColorProperty)).A;
				byte g = ((Color)brush.GetValue(SolidColorBrush.ColorProperty)).G;
				byte r = ((Color)brush.GetValue(SolidColorBrush.ColorProperty)).R;
				byte b = ((Color)brush.GetValue(SolidColorBrush.ColorProperty)).B;
				brush2 = new SolidColorBrush(System.Windows.Media.Color.FromArgb(alpha, r, g, b));
			}
			return brush2;
		}
	}
}
