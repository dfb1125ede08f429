using System.Windows;
using System.Windows.Controls;

namespace BridaRex.Views.Home.Panels
{
    /// <summary>
    /// Logica de interaccion para HomePanelPCOPAVFWView.xaml
    /// </summary>
    public partial class HomePanelPCOPAVFW : System.Windows.Controls.UserControl
    {
        public HomePanelPCOPAVFW()
        {
            // Named elements such as borderAV and the three counter borders exist only after this
            // call.
            this.InitializeComponent();
        }
    }
}
