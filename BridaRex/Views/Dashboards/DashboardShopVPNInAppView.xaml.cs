using System.Windows.Controls;

namespace BridaRex.Views.Dashboards;

/// <summary>
/// Interaction logic for DashboardShopVPNInAppView.xaml
/// </summary>
public partial class DashboardShopVPNInAppView
{
    public DashboardShopVPNInAppView()
    {
        // Generated from XAML; creates controls and hooks events declared in markup.
        InitializeComponent();
    }
}
