using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace BridaRex.Views.Dashboards
{
    /// <summary>
    /// Interaction logic for DashboardProtectionServiceView.xaml
    /// </summary>
    public partial class DashboardProtectionServiceView : UserControl
    {
        /// <summary>
        /// Constructor method.
        /// </summary>
        public DashboardProtectionServiceView()
        {
            // Loads the XAML and assigns listAdminToolsConfig; that field stays null until this
            // call has run.
            InitializeComponent();
        }
    }
}
