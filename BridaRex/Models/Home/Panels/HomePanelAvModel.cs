/*
 * Backs a home panel that shows antivirus state: whether AV is enabled, a status code (normal,
 * disabled or expired), a counter of analyzed items and a list of console notifications. The
 * constructor registers a listener on the console notifications object, so every event from it
 * reruns the status query, and it wires two BackgroundWorkers. Refresh starts both workers: their
 * DoWork handlers query the COM objects and their completion handlers copy the results into bound
 * properties. InitializeEx refreshes all data, FinalizeEx removes the listeners, and
 * RefreshNotifications rebuilds DataItems and points FrameView at the last item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using NdkCoreApiLib;
using PSCCGUIUtilsLib;
using BridaRex.Models.Listeners;
using BridaRex.Models.Notifications;
using BridaRex.Utils;
using static BridaRex.Utils.MessengerTokens;
using BridaRex.ViewModel;
using BridaRex.ViewModel.Notifications;
using BridaRex.Views.Notifications;

namespace BridaRex.Models.Home.Panels
{
    public class HomePanelAvModel : ModelBase
    {
        #region Private

        /// <summary>
        /// Status values are stored as plain ints in Status, so the numbers matter: NORMAL is 0,
        /// AV_DISABLED 1 and EXPIRED 2.
        /// </summary>
        private enum STATUS_TYPES
        {
            NORMAL = 0,
            AV_DISABLED,
            EXPIRED
        }
        
        /// <summary>
        /// Carries both results from WorkerStatus_DoWork to its completion handler in e.Result, so
        /// AvEnabled and Status are applied together from one query.
        /// </summary>
        private class AvStatus
        {
            public int Status = (int)STATUS_TYPES.NORMAL;
            public bool Enabled = false;
        }

        /// <summary>
        /// Created lazily by RefreshNotifications and reused after that; FinalizeEx unregisters it
        /// and sets it back to null.
        /// </summary>
        private GenericListener           listenerAdiag   = null;
        private ICGUIProdAdiag            prodAdiag       = null;
        /// <summary>
        /// Created with the model but registered only in the constructor, and only if the console
        /// notifications object exists; each event it reports reruns the status worker.
        /// </summary>
        private readonly GenericListener  adiagListener   = new GenericListener();

        private int  status     = (int)STATUS_TYPES.NORMAL;
        private int  stepIndex  = 0;
        private bool avEnabled  = false;
        /// <summary>
        /// Holds the last known count; RefreshCounters starts from it, so the count is kept
        /// unchanged when the AV object is missing or its call fails.
        /// </summary>
        private uint countAnalized = 0;
        private bool isLoaded = false;
        private object frameView = null;
        private FastObservableCollection<object> dataItems = new FastObservableCollection<object>();

        #endregion
        #region Contructors

        public HomePanelAvModel()
        {
            // Each method that uses the proxy first initializes it with the same data file if
            // needed, so the methods work in any call order.
            NDKProxy ndkProxy = NDKProxy.getInstance();
            if (!ndkProxy.Initialized)
                ndkProxy.Initialize("PSUAConsole.dat");
            
            prodAdiag = ndkProxy.getObject("PSCCGUIUtils.ConsoleNotifications") as ICGUIProdAdiag;
            if (prodAdiag != null)
            {
                adiagListener.NotifCallback += AdiagListener_NotifCallback;
                // COMUtils.CallMethod runs the COM call and returns an int result code; elsewhere
                // that code is tested with FAILED or SUCCEEDED.
                COMUtils.CallMethod(() => {
                    prodAdiag.AddListener(adiagListener);
                });
            }
            
            // The worker fields are declared below, but field initializers run before the
            // constructor body, so both workers already exist here.
            workerCounter.DoWork += WorkerCounter_DoWork;
            workerCounter.RunWorkerCompleted += WorkerCounter_RunWorkerCompleted;
            workerStatus.DoWork += WorkerStatus_DoWork;
            workerStatus.RunWorkerCompleted += WorkerStatus_RunWorkerCompleted;
        }

        private readonly BackgroundWorker workerCounter = new BackgroundWorker();

        private void WorkerStatus_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Nothing is assigned when the result is not an AvStatus, so the previous values stay.
            AvStatus result = e.Result as AvStatus;
            if (result != null)
            {
                AvEnabled = result.Enabled;
                Status = result.Status;
            }
        }

        private readonly BackgroundWorker workerStatus = new BackgroundWorker();

        private void WorkerStatus_DoWork(object sender, DoWorkEventArgs e)
        {
            AvStatus result = new AvStatus();

            result.Enabled = RefreshAV();
            result.Status = RefreshStatus(result.Enabled);

            e.Result = result;
        }

        private void WorkerCounter_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker returns a boxed uint from RefreshCounters, and Convert.ToUInt32 unboxes
            // it.
            CountAnalized = Convert.ToUInt32(e.Result);
        }

        private void WorkerCounter_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = RefreshCounters();
        }

        /// <summary>
        /// Refresh only starts the workers and returns; RefreshNotifications then runs to
        /// completion on the caller's thread.
        /// </summary>
        public override void InitializeEx()
        {
            base.InitializeEx();
            Refresh();
            RefreshNotifications();
        }

        /// <summary>
        /// Removes the event listener registered in the constructor and the lazily created
        /// notification listener; the second one is removed through a fresh lookup of the console
        /// notifications object.
        /// </summary>
        public override void FinalizeEx()
        {
            if (prodAdiag != null)
            {
                COMUtils.CallMethod(() => {
                    prodAdiag.RemoveListener(adiagListener);
                });
            }

            if (listenerAdiag != null)
            {
                ICGUIProdAdiag ptrConsoleAdiag = NDKProxy.getInstance().getObject("PSCCGUIUtils.ConsoleNotifications") as ICGUIProdAdiag;
                if (ptrConsoleAdiag != null)
                    COMUtils.CallMethod(() => {
                        ptrConsoleAdiag.RemoveListener(listenerAdiag);
                    });
                // Unsubscribing and nulling lets a later RefreshNotifications create and register
                // a new listener.
                listenerAdiag.NotifCallback -= ListenerAdiag_NotifCallback;
                listenerAdiag = null;
            }

            base.FinalizeEx();
        }

        #endregion
        #region Properties

        public int Status
        {
            get { return status; }
            set { Set(() => Status, ref status, value); }
        }

        /// <summary>
        /// While DataItems is empty, every assigned value is stored as 0. For example, assigning 3
        /// with no items gives StepIndex 0, and with two items it gives 3.
        /// </summary>
        public int StepIndex
        {
            get { return stepIndex; }
            set
            {
                if (DataItems.Count > 0)
                    Set(() => StepIndex, ref stepIndex, value);
                else
                    Set(() => StepIndex, ref stepIndex, 0);
            }
        }

        public bool AvEnabled
        {
            get { return avEnabled; }
            set { Set(() => AvEnabled, ref avEnabled, value); }
        }

        public uint CountAnalized
        {
            get { return countAnalized; }
            set { Set(() => CountAnalized, ref countAnalized, value); }
        }

        public bool IsLoaded
        {
            get { return isLoaded; }
            set { Set(() => IsLoaded, ref isLoaded, value); }
        }

        public object FrameView
        {
            get { return frameView; }
            set { Set(() => FrameView, ref frameView, value); }
        }

        public FastObservableCollection<object> DataItems
        {
            get { return dataItems; }
            set { Set(() => DataItems, ref dataItems, value); }
        }
        
        #endregion
        #region Tab Extended

        public enum TAB_EXTEND_STATUS
        {
            ACTIONS = 0,
            NOTIFICATIONS
        }

        #endregion
        #region Methods

        /// <summary>
        /// Returns false when the config object cannot be obtained or its call does not set the
        /// value, because returnValue keeps its initial false.
        /// </summary>
        private bool RefreshAV()
        {
            bool returnValue = false;
            NDKProxy ndkProxy = NDKProxy.getInstance();
            if (!ndkProxy.Initialized)
                ndkProxy.Initialize("PSUAConsole.dat");

            ICCGUIConfig objConfig = ndkProxy.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            if(objConfig != null)
                COMUtils.CallMethod(() =>
                {
                    returnValue = Convert.ToBoolean(objConfig.IsAvEnabled());
                });
            
            return returnValue;
        }

        /// <summary>
        /// Expiry has priority over the AV flag. An expired license gives EXPIRED (2) even when
        /// avOk is true; otherwise avOk false gives AV_DISABLED (1) and true gives NORMAL (0).
        /// </summary>
        private int RefreshStatus(bool avOk)
        {
            int result = (int)STATUS_TYPES.AV_DISABLED;

            if (GlobalDataModel.Instance.LicenseData.GroupedData.IsExpired)
                result = (int)STATUS_TYPES.EXPIRED;
            else if (!avOk)
                result = (int)STATUS_TYPES.AV_DISABLED;
            else
                result = (int)STATUS_TYPES.NORMAL;
            
            return result;
        }

        #endregion
        #region Listeners

        /// <summary>
        /// RunWorkerAsync throws InvalidOperationException on a busy worker. The IsBusy checks
        /// therefore drop a request made while a worker is running rather than queue it.
        /// </summary>
        public override void Refresh()
        {
            if (!workerStatus.IsBusy)
                workerStatus.RunWorkerAsync();

            if (!workerCounter.IsBusy)
                workerCounter.RunWorkerAsync();
        }
        
        /// <summary>
        /// Events on this listener only rerun the status worker; the analyzed counter is refreshed
        /// only by Refresh.
        /// </summary>
        private void AdiagListener_NotifCallback(INDKEvent data)
        {
            if (!workerStatus.IsBusy)
                workerStatus.RunWorkerAsync();
        }
        
        #endregion
        #region Events

        #endregion
        #region Methods

        public void RefreshNotifications()
        {
            // The list is cleared before anything is fetched. On the early return after a failed
            // GetNotifications, DataItems stays empty and FrameView and StepIndex keep their
            // previous values.
            DataItems.Clear();
            List<object> listItems = new List<object>();
            // Without the locator no notifications are read, so the panel falls through to the
            // empty case below.
            ViewModelLocator locator = Application.Current.Resources["Locator"] as ViewModelLocator;
            if (locator != null)
            {
                NDKProxy ndkProxy = NDKProxy.getInstance();
                if (!ndkProxy.Initialized)
                    ndkProxy.Initialize("PSUAConsole.dat");

                ICGUIProdAdiag ptrConsoleAdiag = ndkProxy.getObject("PSCCGUIUtils.ConsoleNotifications") as ICGUIProdAdiag;
                if (ptrConsoleAdiag != null)
                {
                    // The notification listener is created and registered only when none is registered.
                    // Later refreshes reuse it, so it is never subscribed twice.
                    if (listenerAdiag == null)
                    {
                        listenerAdiag = new GenericListener();
                        listenerAdiag.NotifCallback += ListenerAdiag_NotifCallback;
                        COMUtils.CallMethod(() => {
                            ptrConsoleAdiag.AddListener(listenerAdiag);
                        });
                    }

                    INDKList listNotif = null;
                    int tmpResult = COMUtils.CallMethod(() => {
                        listNotif = ptrConsoleAdiag.GetNotifications() as INDKList;
                    });

                    // Logs the failure and leaves the method without updating FrameView.
                    if (COMUtils.FAILED(tmpResult))
                    {
                        Logger.GetLogger().TraceMessage("AV_AREA", Logger.LogLevel.Error, "Error getting list of notifications");
                        return;
                    }

                    // Each entry is mapped field by field inside one CallMethod. If any read
                    // fails, that notification is skipped and the loop goes on with the next.
                    int intCount = listNotif.Count;
                    for (int i = 0; i < intCount; i++)
                    {
                        INDKStringMap infoNotif = listNotif.GetAt(i) as INDKStringMap;
                        NotifGenericAdiagModel newAdiagItem = new NotifGenericAdiagModel();
                        tmpResult = COMUtils.CallMethod(() => {
                            newAdiagItem.IconId = infoNotif.GetElement("IcondID").ToString();
                            newAdiagItem.DescriptionText = infoNotif.GetElement("Message_NativeText") as string;
                            newAdiagItem.CloseActionVisible = Convert.ToBoolean(infoNotif.GetElement("Closable"));
                            newAdiagItem.SecondaryActionVisible = false;
                            newAdiagItem.PrimaryActionText = infoNotif.GetElement("CaptionAction1_NativeText") as string;
                            newAdiagItem.ActionId = Convert.ToInt32(infoNotif.GetElement("ActionID1"));
                            newAdiagItem.EventId = Convert.ToInt32(infoNotif.GetElement("ID"));
                            newAdiagItem.TitleText = Translator.UANoTranslate("Atención");
                        });
                        
                        if (COMUtils.SUCCEEDED(tmpResult))
                        {
                            // Every notification is sent to the same shared view model through the
                            // Messenger, and a NotifGenericActions wrapper around that view model
                            // is added for each one.
                            NotifGenericAdiagViewModel adiagViewModel = locator.NotifGenericAdiagVM;
                            Messenger.Default.Send(new NotificationsDataMessage(adiagViewModel) { Data = newAdiagItem });
                            listItems.Add(new NotifGenericActions(adiagViewModel));
                        }
                    }
                }
            }

            // The new items are added in one batch after the loop, rather than one at a time
            // inside it.
            DataItems.AddItems(listItems);

            // With no items, FrameView is cleared and StepIndex is assigned 1, which the StepIndex
            // setter stores as 0 while DataItems is empty. Otherwise FrameView shows the last
            // added item, for example the third of three.
            if(DataItems.Count == 0)
            {
                StepIndex = 1;
                FrameView = null;
            }
            else
                FrameView = DataItems.ElementAt(DataItems.Count - 1);

        }

        #endregion
        #region Helpers
        
        private uint RefreshCounters()
        {
            // Starts from the cached count, so a missing AV object or a failed call returns the
            // previous value.
            uint returnValue = countAnalized;

            NDKProxy ndkProxy = NDKProxy.getInstance();
            if (!ndkProxy.Initialized)
                ndkProxy.Initialize("PSUAConsole.dat");
            
            ICCGUIAv objAv = ndkProxy.getObject("PSCCGUIUtils.AV") as ICCGUIAv;
            if (objAv != null)
            {
                int tmpResult = COMUtils.CallMethod(() => {
                    returnValue = Convert.ToUInt32(objAv.GetAnalyzedCounter());
                });

                if (COMUtils.FAILED(tmpResult))
                    Logger.GetLogger().TraceMessage("AV_AREA", Logger.LogLevel.Error, "Cannot get total analyzed counter");
            }

            return returnValue;
        }

        private void CountersListener_NotifCallback(INDKEvent data)
        {
            if (!workerCounter.IsBusy)
                workerCounter.RunWorkerAsync();
        }
        
        /// <summary>
        /// Each event rebuilds the whole notification list instead of adding a single item.
        /// </summary>
        private void ListenerAdiag_NotifCallback(INDKEvent data)
        {
            RefreshNotifications();
        }
        
        #endregion
    }
}
