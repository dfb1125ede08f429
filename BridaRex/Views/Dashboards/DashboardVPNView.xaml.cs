using System.Windows.Controls;

namespace BridaRex.Views.Dashboards;

/// <summary>
/// Interaction logic for DashboardVPNView.xaml.
/// </summary>
public partial class DashboardVPNView
{
    #region Constructor & Destructor

    /// <summary>
    /// Initializes a new instance of the DashboardVPNView class.
    /// </summary>
    public DashboardVPNView()
    {
        // Creates controls and attaches markup event handlers; code touching named elements must
        // come after.
        InitializeComponent();
    }
    #endregion

    private void tabPanel_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }
}
