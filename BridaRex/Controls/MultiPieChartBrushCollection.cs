/*
 * A List of WPF brushes that adds no members of its own.
 */
using System.Collections.Generic;
using System.Windows.Media;



namespace BridaRex.Controls
{
    public class MultiPieChartBrushCollection : List<System.Windows.Media.Brush>
    {

    }
}
