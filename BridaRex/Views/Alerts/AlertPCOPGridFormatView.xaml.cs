using System.Windows.Controls;

namespace BridaRex.Views.Alerts
{
    /// <summary>
    /// The detail part of a grid-format alert (AlertPCOPGridFormatModel.ExtendView).
    /// </summary>
    public partial class AlertPCOPGridFormatView : UserControl
    {
        public AlertPCOPGridFormatView()
        {
            InitializeComponent();
        }
    }
}
