using BridaRex.ViewModel.Dashboards;
using BridaRex.ViewModel.Notifications;

namespace BridaRex.ViewModel
{
    /// <summary>
    /// The view models shared by the views, each created once, on first use. App.xaml holds the
    /// instance under the key "Locator".
    /// </summary>
    public class ViewModelLocator
    {
        private NotifGenericAdiagViewModel notifGenericAdiagVM = null;
        private DashboardProtectionServiceViewModel dashboardProtectionServiceVM = null;
        private DashboardUSBViewModel dashboardUSBVM = null;

        public NotifGenericAdiagViewModel NotifGenericAdiagVM
        {
            get { return notifGenericAdiagVM ?? (notifGenericAdiagVM = new NotifGenericAdiagViewModel()); }
        }

        public DashboardProtectionServiceViewModel DashboardProtectionServiceVM
        {
            get { return dashboardProtectionServiceVM ?? (dashboardProtectionServiceVM = new DashboardProtectionServiceViewModel()); }
        }

        public DashboardUSBViewModel DashboardUSBVM
        {
            get { return dashboardUSBVM ?? (dashboardUSBVM = new DashboardUSBViewModel()); }
        }
    }
}
