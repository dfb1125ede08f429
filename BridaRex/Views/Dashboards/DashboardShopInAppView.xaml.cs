using System.Windows.Controls;

namespace BridaRex.Views.Dashboards;

/// <summary>
/// Interaction logic for DashboardShopInAppView.xaml
/// </summary>
public partial class DashboardShopInAppView
{
    public DashboardShopInAppView()
    {
        // Builds the tree from XAML; named controls exist only afterwards.
        InitializeComponent();
    }
}
