using System.Windows;
using System.Windows.Controls;

namespace BridaRex.Views.Dashboards;

/// <summary>
/// Interaction logic for DashboardTuneUpView.xaml.
/// </summary>
public partial class DashboardTuneUpView
{
    #region Constructor & Destructor

    /// <summary>
    /// Initializes a new instance of the DashboardTuneUpView class.
    /// </summary>
    public DashboardTuneUpView()
    {
        // Event handlers named in the XAML are attached here, so none fire before it.
        InitializeComponent();
    }
    #endregion
}
