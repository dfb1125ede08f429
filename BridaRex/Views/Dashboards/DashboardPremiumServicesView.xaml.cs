using System.Windows.Controls;

namespace BridaRex.Views.Dashboards;

/// <summary>
/// Interaction logic for DashboardPremiumServicesView.xaml.
/// </summary>
public partial class DashboardPremiumServicesView
{
    #region Constructor & Destructor

    /// <summary>
    /// Initializes a new instance of the DashboardPremiumServicesView class.
    /// </summary>
    public DashboardPremiumServicesView()
    {
        // This must run first, since it parses the markup and assigns every named field.
        InitializeComponent();
    }
    #endregion
}
