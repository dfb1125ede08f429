using System.Windows;
using System.Windows.Controls;

namespace BridaRex.Views.Dashboards;

/// <summary>
/// Interaction logic for DashboardTechSupportView.xaml.
/// </summary>
public partial class DashboardTechSupportView
{
    #region Constructor & Destructor

    /// <summary>
    /// Initializes a new instance of the DashboardTechSupportView class.
    /// </summary>
    public DashboardTechSupportView()
    {
        // Code that reads named controls belongs after this call, which instantiates the markup.
        InitializeComponent();
    }
    #endregion
}
