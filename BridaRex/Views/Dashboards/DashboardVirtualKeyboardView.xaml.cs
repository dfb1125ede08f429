using System.Windows.Controls;

namespace BridaRex.Views.Dashboards;

/// <summary>
/// Interaction logic for DashboardVirtualKeyboardView.xaml.
/// </summary>
public partial class DashboardVirtualKeyboardView
{
    #region Constructor & Destructor

    /// <summary>
    /// Initializes a new instance of the DashboardVirtualKeyboardView class.
    /// </summary>
    public DashboardVirtualKeyboardView()
    {
        // Controls are built from XAML here, so any other constructor work must follow it.
        InitializeComponent();
    }
    #endregion
}
