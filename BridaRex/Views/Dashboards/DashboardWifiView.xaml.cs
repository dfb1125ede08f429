/*
 * Code-behind for a dashboard view; its constructor builds the controls declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace BridaRex.Views.Dashboards;
public partial class DashboardWifiView
{
    #region Constructor & Destructor

    public DashboardWifiView()
    {
        InitializeComponent();
    }

    #endregion
}
