using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using BridaRex.Models.Common;
using static BridaRex.Utils.MessengerTokens;

namespace BridaRex.ViewModel.Dashboards
{
    /// <summary>
    /// USB vaccine dashboard: the drive list of USBVaccineListModel, the selected drive's
    /// panel, and vaccinating a drive. It reloads the list on RefreshMessage(DASHBOARD_USB).
    /// </summary>
    public class DashboardUSBViewModel : ViewModelBase
    {
        public USBVaccineListModel DataModel { get; private set; }
        public ICommand VaccinateCommand { get; private set; }
        public ICommand ShowVaccineInfoCommand { get; private set; }

        public DashboardUSBViewModel()
        {
            DataModel = new USBVaccineListModel();
            VaccinateCommand = new RelayCommand<USBVaccineListModel.USBListModel>(usb => { if (usb != null) DataModel.vaccinate(usb); });
            ShowVaccineInfoCommand = new RelayCommand<USBVaccineListModel.USBListModel>(usb => { if (usb != null) DataModel.showVaccineInfo(usb); });
            MessengerInstance.Register<RefreshMessage>(this, msg => { if (msg != null && msg.TokenId == Tokens.DASHBOARD_USB) DataModel.RefreshUSBList(); });
        }
    }
}
