/*
 * Attaches an AlertScriptBlockingModel to a notification alert and exposes two commands that work
 * on the alert currently shown. Each command asks the NDK proxy for the action manager and reads
 * the alert's Path. It then passes the Path on, either to ShowFilePropertiesDialog through an
 * extended action or straight to OpenShellFolder. Button handling is left to the base class.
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
    public class AlertScriptBlockingViewModel : AlertsGenericNotificationViewModel
    {
        public AlertScriptBlockingViewModel()
        {
            DetailsActionCommand = new RelayCommand<String>(DetailsAction);
            GridLinkActionCommand = new RelayCommand<String>(DoGridLinkAction); 
        }

        public override void InitializeEx()
        {
            base.InitializeEx();

            var data = new AlertScriptBlockingModel();
            // The model is initialized before it is placed in DataModel.LocalData, which the
            // commands read later.
            data.InitializeEx();

            DataModel.LocalData = data;
        }

        public override void FinalizeEx()
        {
            // Teardown mirrors set-up: the local model goes first, then the base.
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
                // The lambda stores the fetched entry in alertData while CallMethod returns a
                // status. With CurrentIndex 1, element 0 of ListAlerts is fetched.
                int result = COMUtils.CallMethod(() => alertData = DataModel.LocalData.ListAlerts.GetAt(DataModel.LocalData.CurrentIndex - 1) as INDKStringMap, false);

                if (COMUtils.SUCCEEDED(result))
                {
                    // The extended action carries the Path into ShowFilePropertiesDialog and is
                    // fetched from the same proxy as the action manager.
                    INDKExtendedAction extAction = proxy.getObject("Ndk.ExtendedAction") as INDKExtendedAction;

                    if (action != null)
                    {
                        string path = "";
                        // A failed read or copy stops the chain before the dialog action is
                        // executed.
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

        #region Link Action
        public ICommand GridLinkActionCommand { get; private set; }

        private void DoGridLinkAction(string id)
        {
            var proxy = NDKProxy.getInstance("PSUAConsole.dat", true);
            IUAAction action = proxy.getObject("UA.ActionManager") as IUAAction;
            if (action != null)
            {
                INDKStringMap alertData = null;
                // The folder link reads the alert currently shown; CurrentIndex counts from one.
                int result = COMUtils.CallMethod(() => alertData = DataModel.LocalData.ListAlerts.GetAt(DataModel.LocalData.CurrentIndex - 1) as INDKStringMap, false);

                if (COMUtils.SUCCEEDED(result))
                {
                    string path = string.Empty;
                    // Only the alert lookup is status-checked here, so if reading Path reports
                    // failure, OpenShellFolder runs with whatever path holds, initially empty.
                    COMUtils.CallMethod(() => path = alertData.GetElement("Path") as string, false);
                    COMUtils.CallMethod(() => action.Exec("OpenShellFolder", path), false);
                }
            }
        }
        #endregion
    }
}
