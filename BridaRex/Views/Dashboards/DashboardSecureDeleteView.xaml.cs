using System.Windows.Controls;
using System.Windows.Threading;

namespace BridaRex.Views.Dashboards;

/// <summary>
/// Interaction logic for DashboardSecureDeleteView.xaml
/// </summary>
public partial class DashboardSecureDeleteView
{
    public DashboardSecureDeleteView()
    {
        // Named fields stay null until this parses the XAML.
        InitializeComponent();
    }
}
