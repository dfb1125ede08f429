/*
 * Shows a ZeroTrust alert from an AlertZeroTrustModel on the generic alert base and acts on the
 * entry at the current position. Its details command sends that entry's Path through an extended
 * action to ShowFilePropertiesDialog, and its grid-link command passes the Path to
 * OpenShellFolder. Both commands go through the action manager from the NDK proxy. The primary and
 * secondary buttons send fixed codes to DoResult.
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
    public class AlertZeroTrustViewModel : AlertsGenericViewModel
    {
        public AlertZeroTrustViewModel()
        {
            DetailsActionCommand = new RelayCommand<String>(DetailsAction);
            GridLinkActionCommand = new RelayCommand<String>(DoGridLinkAction); 
        }

        public override void InitializeEx()
        {
            // The base set-up comes first, and DataModel is used only after it.
            base.InitializeEx();

            var data = new AlertZeroTrustModel();
            data.InitializeEx();

            DataModel.LocalData = data;
        }

        public override void FinalizeEx()
        {
            // Teardown runs backwards: the local model is finalized and detached, then the base is
            // torn down.
            if (DataModel != null) DataModel.LocalData.FinalizeEx();
            DataModel.LocalData = null;

            base.FinalizeEx();
        }

        #region Detail Action
        public ICommand DetailsActionCommand { get; private set; }

        private void DetailsAction(string id)
        {
            // The proxy for PSUAConsole.dat and the UA.ActionManager object are fetched on each
            // execution, and without an IUAAction nothing happens.
            var proxy = NDKProxy.getInstance("PSUAConsole.dat", true);
            IUAAction action = proxy.getObject("UA.ActionManager") as IUAAction;
            if (action != null)
            {
                INDKStringMap alertData = null;
                // The status from CallMethod gates the next steps, while the entry itself arrives
                // through alertData. With CurrentIndex 4, element 3 is read.
                int result = COMUtils.CallMethod(() => alertData = DataModel.LocalData.ListAlerts.GetAt(DataModel.LocalData.CurrentIndex - 1) as INDKStringMap, false);

                if (COMUtils.SUCCEEDED(result))
                {
                    INDKExtendedAction extAction = proxy.getObject("Ndk.ExtendedAction") as INDKExtendedAction;

                    if (action != null)
                    {
                        string path = "";
                        result = COMUtils.CallMethod(() => path = alertData.GetElement("Path") as string, false);
                        if (COMUtils.SUCCEEDED(result))
                            result = COMUtils.CallMethod(() => extAction.SetElement("Path", path), false);
                        // The dialog action runs only when both the Path read and the copy onto
                        // the extended action succeeded.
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
            // The fixed result codes 4 for primary and 5 for secondary go to DoResult without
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
                // The folder link takes the selected alert; CurrentIndex is one-based.
                int result = COMUtils.CallMethod(() => alertData = DataModel.LocalData.ListAlerts.GetAt(DataModel.LocalData.CurrentIndex - 1) as INDKStringMap, false);

                if (COMUtils.SUCCEEDED(result))
                {
                    string path = string.Empty;
                    // A failed Path read is not caught here, so OpenShellFolder still runs with
                    // whatever path holds, initially empty.
                    COMUtils.CallMethod(() => path = alertData.GetElement("Path") as string, false);
                    COMUtils.CallMethod(() => action.Exec("OpenShellFolder", path), false);
                }
            }
        }
        #endregion
    }
}
