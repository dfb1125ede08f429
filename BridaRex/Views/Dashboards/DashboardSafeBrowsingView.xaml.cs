using System.Windows.Controls;
using System.Windows.Threading;

namespace BridaRex.Views.Dashboards;

/// <summary>
/// DashboardSafeBrowsingView.xaml is the interactation logic for the user interfce
/// </summary>
public partial class DashboardSafeBrowsingView
{
    #region Constructor & Destructor

    /// <summary>
    /// InitializeComponent loads the XAML; named elements are null until it runs.
    /// </summary>
    public DashboardSafeBrowsingView()
    {
        InitializeComponent();
    }

    #endregion
}
