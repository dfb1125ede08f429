using System.Windows.Controls;

namespace BridaRex.Views.Dashboards;

/// <summary>
/// Interaction logic for DashboardUpsellingInAppView.xaml
/// </summary>
public partial class DashboardUpsellingInAppView
{
    public DashboardUpsellingInAppView()
    {
        // Loads the markup; named controls remain null before this call.
        InitializeComponent();
    }
}
