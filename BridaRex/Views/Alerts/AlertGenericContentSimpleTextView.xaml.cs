using System.Windows.Controls;

namespace BridaRex.Views.Alerts
{
    /// <summary>
    /// The text part of a simple-text alert (AlertGenericContentSimpleTextModel.ExtendView).
    /// </summary>
    public partial class AlertGenericContentSimpleTextView : UserControl
    {
        public AlertGenericContentSimpleTextView()
        {
            InitializeComponent();
        }
    }
}
