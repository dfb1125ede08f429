/*
 * Code-behind for a dashboard view whose constructor only loads its markup.
 */
using System.Windows.Controls;

namespace BridaRex.Views.Dashboards;

public partial class DashboardUSBView
{
    #region The constructor and the private methods

    public DashboardUSBView()
    {
        InitializeComponent();
    }
    #endregion
}
