/*
 * Runs a notification alert over an AlertUntrustedFileExpiredModel, with commands that act on the
 * alert at the current position and buttons that report fixed result codes. Details and the grid
 * link both go through the NDK proxy's action manager using the alert's Path. One executes
 * ShowFilePropertiesDialog through an extended action, and the other executes OpenShellFolder.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using PSUAApiLib;
using BridaRex.Models.Alerts;
using BridaRex.Utils;
using System.Windows.Input;
using NdkCoreApiLib;

namespace BridaRex.ViewModel.Alerts
{
    public class AlertUntrustedFileExpiredViewModel : AlertsGenericNotificationViewModel
    {
        public AlertUntrustedFileExpiredViewModel()
        {
            DetailsActionCommand = new RelayCommand<String>(DetailsAction);
            // Both commands are created once here and read DataModel.LocalData only when run, so
            // they need InitializeEx to have attached the model first.
            GridLinkActionCommand = new RelayCommand<String>(DoGridLinkAction); 
        }

        public override void InitializeEx()
        {
            base.InitializeEx();

            var data = new AlertUntrustedFileExpiredModel();
            // The new model is set up before it replaces LocalData.
            data.InitializeEx();

            DataModel.LocalData = data;
        }

        public override void FinalizeEx()
        {
            // The local model is finalized and detached before base.FinalizeEx, in reverse of
            // InitializeEx.
            if (DataModel != null) DataModel.LocalData.FinalizeEx();
            DataModel.LocalData = null;

            base.FinalizeEx();
        }

        #region Detail Action
        public ICommand DetailsActionCommand { get; private set; }

        private void DetailsAction(string id)
        {
            var proxy = NDKProxy.getInstance("PSUAConsole.dat", true);
            IUAAction action = proxy.getObject("UA.ActionManager") as IUAAction;
            if (action != null)
            {
                INDKStringMap alertData = null;
                // CallMethod returns only a status, and the entry reaches alertData through the
                // lambda. CurrentIndex 2 reads element 1 of ListAlerts.
                int result = COMUtils.CallMethod(() => alertData = DataModel.LocalData.ListAlerts.GetAt(DataModel.LocalData.CurrentIndex - 1) as INDKStringMap, false);

                if (COMUtils.SUCCEEDED(result))
                {
                    INDKExtendedAction extAction = proxy.getObject("Ndk.ExtendedAction") as INDKExtendedAction;

                    if (action != null)
                    {
                        string path = "";
                        // The code reads Path, sets it on the extended action, then runs the
                        // dialog action, and each step is skipped once an earlier one has failed.
                        result = COMUtils.CallMethod(() => path = alertData.GetElement("Path") as string, false);
                        if (COMUtils.SUCCEEDED(result))
                            result = COMUtils.CallMethod(() => extAction.SetElement("Path", path), false);
                        if (COMUtils.SUCCEEDED(result))
                            COMUtils.CallMethod(() => action.Exec("ShowFilePropertiesDialog", extAction), false);
                    }
                }
            }
        }
        #endregion

        #region Specific Actions
        public override void PrimaryAction(RoutedEventArgs obj)
        {
            // The primary button reports code 4 and the secondary button code 5 to DoResult, with
            // no data.
            DoResult(4u, null);
        }

        public override void SecondaryAction(RoutedEventArgs obj)
        {
            DoResult(5u, null);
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
                // The folder link uses the alert currently shown; CurrentIndex is one-based.
                int result = COMUtils.CallMethod(() => alertData = DataModel.LocalData.ListAlerts.GetAt(DataModel.LocalData.CurrentIndex - 1) as INDKStringMap, false);

                if (COMUtils.SUCCEEDED(result))
                {
                    string path = string.Empty;
                    // No status check follows this read, so on failure OpenShellFolder gets
                    // whatever path holds, starting from the empty string.
                    COMUtils.CallMethod(() => path = alertData.GetElement("Path") as string, false);
                    COMUtils.CallMethod(() => action.Exec("OpenShellFolder", path), false);
                }
            }
        }
        #endregion
    }
}
