/*
 * Shows an alert backed by an AlertDummyModel and acts on the alert at the current position. The
 * details and grid-link commands each get the action manager from the NDK proxy and read the
 * alert's Path. Details passes the Path to ShowFilePropertiesDialog through an extended action,
 * and the grid link passes it to OpenShellFolder. The two buttons report fixed result codes
 * through DoResult.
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
    public class AlertDummyViewModel:AlertsGenericViewModel
    {
        public AlertDummyViewModel()
        {
            DetailsActionCommand = new RelayCommand<String>(DetailsAction);
            GridLinkActionCommand = new RelayCommand<String>(DoGridLinkAction); 
        }

        public override void InitializeEx()
        {
            base.InitializeEx();

            // The model runs its own InitializeEx before it is attached, and only after
            // base.InitializeEx has run.
            var data = new AlertDummyModel();
            data.InitializeEx();

            DataModel.LocalData = data;
        }

        public override void FinalizeEx()
        {
            // This undoes InitializeEx in reverse: the local model is finalized and detached
            // first, and the base teardown runs last.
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
                // CallMethod runs the lambda and returns a status for SUCCEEDED, while the fetched
                // entry comes back through alertData. For CurrentIndex 3, element 2 of ListAlerts
                // is read.
                int result = COMUtils.CallMethod(() => alertData = DataModel.LocalData.ListAlerts.GetAt(DataModel.LocalData.CurrentIndex - 1) as INDKStringMap, false);

                if (COMUtils.SUCCEEDED(result))
                {
                    INDKExtendedAction extAction = proxy.getObject("Ndk.ExtendedAction") as INDKExtendedAction;

                    if (action != null)
                    {
                        string path = "";
                        // Each step runs only if the one before succeeded: read Path, copy it onto
                        // the extended action, then execute ShowFilePropertiesDialog with that
                        // action.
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
            // The primary and secondary buttons pass the fixed codes 4 and 5 to DoResult, with no
            // extra data.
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
                    // This read's status is not checked, so if it reports failure OpenShellFolder
                    // is still called with whatever path holds, initially the empty string.
                    COMUtils.CallMethod(() => path = alertData.GetElement("Path") as string, false);
                    COMUtils.CallMethod(() => action.Exec("OpenShellFolder", path), false);
                }
            }
        }

        #endregion
    }
}
