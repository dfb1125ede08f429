/*
 * Binds an AlertNACModel as the local data of a notification alert, initializing it after the base
 * set-up and finalizing and clearing it before the base teardown.
 */
using BridaRex.Models.Alerts;

namespace BridaRex.ViewModel.Alerts
{
    public class AlertNACViewModel : AlertsGenericNotificationViewModel
    {
        public override void InitializeEx()
        {
            base.InitializeEx();

            var data = new AlertNACModel();
            data.InitializeEx();

            DataModel.LocalData = data;
        }

        public override void FinalizeEx()
        {
            if (DataModel != null) DataModel.LocalData.FinalizeEx();
            DataModel.LocalData = null;

            base.FinalizeEx();
        }
    }
}
