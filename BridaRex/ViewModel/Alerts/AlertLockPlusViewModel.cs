/*
 * Backs a notification-style alert with an AlertLockPlusModel and offers two commands on the alert
 * at the current position. Both obtain the action manager from the NDK proxy and read the alert's
 * Path. Details hands it to ShowFilePropertiesDialog through an extended action, and the grid link
 * hands it to OpenShellFolder. No button actions are overridden here.
 */
using System;
using GalaSoft.MvvmLight.Command;
using PSUAApiLib;
using BridaRex.Models.Alerts;
using BridaRex.Utils;
using System.Windows.Input;
using NdkCoreApiLib;

namespace BridaRex.ViewModel.Alerts
{
    public class AlertLockPlusViewModel : AlertsGenericNotificationViewModel
    {
        public AlertLockPlusViewModel()
        {
            // The commands are bound once at construction and touch DataModel.LocalData only when
            // executed, so they depend on InitializeEx having attached the model.
            DetailsActionCommand = new RelayCommand<String>(DetailsAction);
            GridLinkActionCommand = new RelayCommand<String>(DoGridLinkAction); 
        }

        public override void InitializeEx()
        {
            base.InitializeEx();

            var data = new AlertLockPlusModel();
            data.InitializeEx();

            DataModel.LocalData = data;
        }

        public override void FinalizeEx()
        {
            // The local model is finalized and cleared before base.FinalizeEx, the reverse of the
            // set-up order.
            if (DataModel != null) DataModel.LocalData.FinalizeEx();
            DataModel.LocalData = null;

            base.FinalizeEx();
        }

        #region Detail Action
        public ICommand DetailsActionCommand { get; private set; }

        private void DetailsAction(string id)
        {
            var proxy = NDKProxy.getInstance("PSUAConsole.dat", true);
            // The proxy and the action manager are looked up on every execution, and a result that
            // is not an IUAAction makes the command do nothing.
            IUAAction action = proxy.getObject("UA.ActionManager") as IUAAction;
            if (action != null)
            {
                INDKStringMap alertData = null;
                int result = COMUtils.CallMethod(() => alertData = DataModel.LocalData.ListAlerts.GetAt(DataModel.LocalData.CurrentIndex - 1) as INDKStringMap, false);

                if (COMUtils.SUCCEEDED(result))
                {
                    INDKExtendedAction extAction = proxy.getObject("Ndk.ExtendedAction") as INDKExtendedAction;

                    if (action != null)
                    {
                        string path = "";
                        result = COMUtils.CallMethod(() => path = alertData.GetElement("Path") as string, false);
                        // Path is copied onto the extended action only after a successful read,
                        // and the dialog action runs only after a successful copy.
                        if (COMUtils.SUCCEEDED(result))
                            result = COMUtils.CallMethod(() => extAction.SetElement("Path", path), false);
                        if (COMUtils.SUCCEEDED(result))
                            COMUtils.CallMethod(() => action.Exec("ShowFilePropertiesDialog", extAction), false);
                    }
                }
            }
        }
        #endregion

        #region Link Action
        public ICommand GridLinkActionCommand { get; private set; }

        private void DoGridLinkAction(string id)
        {
            var proxy = NDKProxy.getInstance("PSUAConsole.dat", true);
            IUAAction action = proxy.getObject("UA.ActionManager") as IUAAction;
            if (action != null)
            {
                INDKStringMap alertData = null;
                // The link uses the current alert; CurrentIndex is one-based.
                int result = COMUtils.CallMethod(() => alertData = DataModel.LocalData.ListAlerts.GetAt(DataModel.LocalData.CurrentIndex - 1) as INDKStringMap, false);

                if (COMUtils.SUCCEEDED(result))
                {
                    string path = string.Empty;
                    // Unlike the details chain, this read's status is ignored, so OpenShellFolder
                    // is called even when the read reports failure, with whatever path then holds.
                    COMUtils.CallMethod(() => path = alertData.GetElement("Path") as string, false);
                    COMUtils.CallMethod(() => action.Exec("OpenShellFolder", path), false);
                }
            }
        }
        #endregion
    }
}
