/*
 * Backs the USB vaccination screen: it keeps a list of drives with their vaccinated state, the
 * selected drive, and which of three panels (vaccinate, vaccinating, vaccinated) is shown. Two WMI
 * watchers for device arrival and removal lead to RefreshUSBList, and so does a vaccination
 * outcome reported through usbVaccineListener. RefreshUSBList asks the native USB object to
 * refresh and report back through usbRefrehListener. That callback rebuilds ListUSB, restores the
 * selection by drive letter and picks the panel through showVaccineInfo. Enabled comes from the
 * module status read in RefreshStatus and is copied into VaccinateEnabled whenever the list is
 * rebuilt; Dispose stops and releases the watchers.
 */
using BridaRex.Utils;
using PSCCGUIUtilsLib;
using NdkCoreApiLib;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using BridaRex.Models.Listeners;
using System;
using System.Management;

namespace BridaRex.Models.Common
{
    public class USBVaccineListModel : ModelBase, IDisposable
    {
        /// <summary>
        /// Started in AttachToUSBChanges from the constructor and stopped only by Dispose(true).
        /// </summary>
        private ManagementEventWatcher insertWatcher = null;
        private ManagementEventWatcher removeWatcher = null;

        /// <summary>
        /// Receives the device list after RefreshUSBList; its callback rebuilds ListUSB.
        /// </summary>
        private GenericListener usbRefrehListener = new GenericListener();
        /// <summary>
        /// Passed to each vaccinate request; its callback only triggers another list refresh.
        /// </summary>
        private GenericListener usbVaccineListener = new GenericListener();

        /// <summary>
        /// Letter of the drive last shown through showVaccineInfo; an empty value makes the next
        /// rebuild select the first drive.
        /// </summary>
        private string lastSelectedLetter = string.Empty;
        /// <summary>
        /// Letters with a vaccination request in flight. An entry is removed once the drive reports
        /// vaccinated or once the drive leaves the list.
        /// </summary>
        private HashSet<string> vaccinatingUSB = new HashSet<string>();

        /// <summary>
        /// Starts true and keeps that value if the module status cannot be read.
        /// </summary>
        private bool enabled = true;
        private Visibility emptyListVisualVisible = Visibility.Visible;
        private bool vaccinateEnabled = true;

        private string letterSelected = string.Empty;
        private Visibility vaccinatePanelVisible = Visibility.Visible;
        private Visibility vaccinatingPanelVisible = Visibility.Collapsed;
        private Visibility vaccinatedPanelVisible = Visibility.Collapsed;
        #region Properties
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                Set(() => Enabled, ref enabled, value);
            }
        }

        public Visibility EmptyListVisualVisible
        {
            get
            {
                return emptyListVisualVisible;
            }
            set
            {
                Set(() => EmptyListVisualVisible, ref emptyListVisualVisible, value);
            }
        }

        public bool VaccinateEnabled
        {
            get
            {
                return vaccinateEnabled;
            }
            set
            {
                Set(() => VaccinateEnabled, ref vaccinateEnabled, value);
            }
        }

        public string LetterSelected
        {
            get
            {
                return letterSelected;
            }
            set
            {
                Set(() => LetterSelected, ref letterSelected, value);
            }
        }

        public Visibility VaccinatePanelVisible
        {
            get
            {
                return vaccinatePanelVisible;
            }
            set
            {
                Set(() => VaccinatePanelVisible, ref vaccinatePanelVisible, value);
                
                // Showing one panel collapses the other two. Collapsing does not touch the others,
                // so the nested setters stop after one step instead of recursing. For example,
                // setting this to Visible sets VaccinatingPanelVisible to Collapsed, whose setter
                // then does nothing more.
                if (value == Visibility.Visible)
                {
                    VaccinatingPanelVisible = Visibility.Collapsed;
                    VaccinatedPanelVisible = Visibility.Collapsed;
                }
            }
        }
        public Visibility VaccinatingPanelVisible
        {
            get
            {
                return vaccinatingPanelVisible;
            }
            set
            {
                Set(() => VaccinatingPanelVisible, ref vaccinatingPanelVisible, value);

                if (value == Visibility.Visible)
                {
                    VaccinatePanelVisible = Visibility.Collapsed;
                    VaccinatedPanelVisible = Visibility.Collapsed;
                }
            }
        }
        public Visibility VaccinatedPanelVisible
        {
            get
            {
                return vaccinatedPanelVisible;
            }
            set
            {
                Set(() => VaccinatedPanelVisible, ref vaccinatedPanelVisible, value);
                
                if (value == Visibility.Visible)
                {
                    VaccinatingPanelVisible = Visibility.Collapsed;
                    VaccinatePanelVisible = Visibility.Collapsed;
                }
            }
        }
        
        #endregion

        #region ListUSBV
        /// <summary>
        /// One drive row: the letter, its text with a colon, and the vaccinated state held as a
        /// visibility so a view can bind it directly.
        /// </summary>
        public class USBListModel : ModelBase
        {
            private string letter = "";
            public string Letter
            {
                get
                {
                    return letter;
                }
                set
                {
                    // Kept in step with Letter; "E" gives "E:".
                    LetterText = value + ":";
                    Set(() => Letter, ref letter, value);
                }
            }

            private string letterText = "";
            public string LetterText
            {
                get
                {
                    return letterText;
                }
                set
                {
                    Set(() => LetterText, ref letterText, value);
                }
            }

            private Visibility vaccinated = Visibility.Collapsed;
            public Visibility Vaccinated
            {
                get
                {
                    return vaccinated;
                }
                set
                {
                    Set(() => Vaccinated, ref vaccinated, value);
                }
            }
        }

        private ObservableCollection<USBListModel> listUSB = new ObservableCollection<USBListModel>();
        private Int32 selectedIndex = -1;
        private USBListModel selectedUSB = null;

        public ObservableCollection<USBListModel> ListUSB
        {
            get
            {
                return listUSB;
            }
            set
            {
                Set(() => ListUSB, ref listUSB, value);
            }
        }

        public Int32 SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                Set(() => SelectedIndex, ref selectedIndex, value);
            }
        }

        public USBListModel SelectedUSB
        {
            get
            {
                return selectedUSB;
            }
            set
            {
                // LetterSelected follows the selected row and is cleared when the selection is
                // cleared.
                if (value == null)
                    LetterSelected = string.Empty;
                else
                    LetterSelected = value.Letter;

                Set(() => SelectedUSB, ref selectedUSB, value);
            }
        }
        #endregion
        public USBVaccineListModel()
        {
            // Watchers start first and the callbacks are wired next. RefreshStatus then reads the
            // module flag before the first list request, so the first rebuild copies the read
            // value of Enabled into VaccinateEnabled rather than the default.
            AttachToUSBChanges();

            usbRefrehListener.NotifCallback += new GenericListener.NotificationCallback(UsbRefreshListener_NotifCallback);
            usbVaccineListener.NotifCallback += new GenericListener.NotificationCallback(UsbVaccineListener_NotifCallback);
            RefreshStatus();
            RefreshUSBList();
        }
        /// <summary>
        /// The finalizer path releases nothing; only Dispose() stops the watchers.
        /// </summary>
        ~USBVaccineListModel()
        {
            this.Dispose(false);
        }
        /// <summary>
        /// A vaccination outcome is picked up by reloading the whole list. The rebuild then updates
        /// the panel through showVaccineInfo.
        /// </summary>
        private void UsbVaccineListener_NotifCallback(NdkCoreApiLib.INDKEvent data)
        {
            RefreshUSBList();
        }

        private void UsbRefreshListener_NotifCallback(NdkCoreApiLib.INDKEvent data)
        {
            NDKProxy ndkInstance = BridaRex.Utils.NDKProxy.getInstance("BridaRex.dat", true);
            ICCGUIUsb ptrUSBUtils = ndkInstance.getObject("PSCCGUIUtils.USB") as ICCGUIUsb;

            if (ptrUSBUtils != null)
            {
                INDKList listUSB = null;

                if (COMUtils.SUCCEEDED(COMUtils.CallMethod(() => { listUSB = ptrUSBUtils.GetListUsbDevices() as INDKList; })))
                {
                    if (listUSB != null)
                    {
                        // The rebuild replaces all rows. On a failed call or a null list the old
                        // rows stay, and only the empty-list checks below run.
                        ListUSB.Clear();
                        int lastPos = 0;
                        HashSet<string> newVaccinatingSet = new HashSet<string>();

                        foreach (INDKStringMap usbInfo in listUSB)
                        {
                            string letter = "";
                            bool vaccinated = false;
                            COMUtils.CallMethod(() => { letter = usbInfo.GetElement("USBDriveName") as string; });
                            COMUtils.CallMethod(() => { vaccinated = (bool)usbInfo.GetElement("USBDriveStatus"); });

                            USBListModel usbListEntryData = new USBListModel
                            {
                                Letter = letter,
                                Vaccinated = (vaccinated ? Visibility.Visible : Visibility.Collapsed)
                            };

                            // Restores the selection by letter. With lastSelectedLetter "F" and
                            // drives E, F, G, lastPos becomes 1. If F is gone, no row matches,
                            // lastPos stays 0 and the panels keep their old state. When
                            // lastSelectedLetter is empty the first row matches, and
                            // showVaccineInfo then stores its letter so later rows do not.
                            if (lastSelectedLetter == letter || lastSelectedLetter == "")
                            {
                                lastPos = ListUSB.Count;
                                showVaccineInfo(usbListEntryData);
                            }

                            // Copying only letters still present drops in-flight entries for
                            // drives that were removed; for example, {E, F} with only E listed
                            // becomes {E}.
                            if (vaccinatingUSB.Contains(letter))
                                newVaccinatingSet.Add(letter);

                            ListUSB.Add(usbListEntryData);
                        }

                        vaccinatingUSB = newVaccinatingSet;

                        // -1 clears the selection when no drive is listed.
                        SelectedIndex = (ListUSB.Count != 0 ? lastPos : -1);
                    }
                }
                else
                {
                    Logger.GetLogger().TraceMessage("USB_VACCINE_AREA", Logger.LogLevel.LOGLEVEL_ERROR, "Error getting usb list");
                }

                // An empty list shows the empty visual and the vaccinate panel with its action
                // disabled; otherwise the action follows Enabled.
                if (ListUSB.Count == 0)
                {
                    EmptyListVisualVisible = Visibility.Visible;
                    VaccinatePanelVisible = Visibility.Visible;
                    VaccinateEnabled = false;
                }
                else
                {
                    EmptyListVisualVisible = Visibility.Collapsed;
                    VaccinateEnabled = Enabled;
                }
            }
        }

        /// <summary>
        /// In Win32_DeviceChangeEvent, EventType 2 is device arrival and 3 is device removal. Any
        /// device change, not only USB drives, leads to a list refresh.
        /// </summary>
        void AttachToUSBChanges()
        {
            //Take updated values
            WqlEventQuery insertQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
            insertWatcher = new ManagementEventWatcher(insertQuery);
            insertWatcher.EventArrived += new EventArrivedEventHandler(InsertWatcher_EventArrived);
            insertWatcher.Start();

            WqlEventQuery removeQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");
            removeWatcher = new ManagementEventWatcher(removeQuery);
            removeWatcher.EventArrived += new EventArrivedEventHandler(RemoveWatcher_EventArrived);
            removeWatcher.Start();
        }

        private void RemoveWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            RefreshUSBList();
        }

        private void InsertWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            RefreshUSBList();
        }

        /// <summary>
        /// Reads the USBVAC_ENABLED module status; on failure Enabled keeps its value.
        /// VaccinateEnabled is not changed here and only picks up the new value on the next
        /// rebuild.
        /// </summary>
        public void RefreshStatus()
        {
            NDKProxy ndkInstance = BridaRex.Utils.NDKProxy.getInstance("BridaRex.dat", true);
            ICCGUIProductInfo objProductInfo = ndkInstance.getObject("PSCCGUIUtils.ProductInfo") as ICCGUIProductInfo;

            if(objProductInfo != null)
            {
                bool tuneupEnabled = false;
                int tuneupInfo = COMUtils.CallMethod(() => { tuneupEnabled = Convert.ToBoolean(objProductInfo.GetModuleStatus("USBVAC_ENABLED")); });
                if(COMUtils.SUCCEEDED(tuneupInfo))
                    Enabled = tuneupEnabled;
            }
        }

        /// <summary>
        /// Returns nothing itself: the native object is asked to refresh and report through
        /// usbRefrehListener, whose callback rebuilds the list. Failures are only logged.
        /// </summary>
        public void RefreshUSBList()
        {
            NDKProxy ndkInstance = BridaRex.Utils.NDKProxy.getInstance("BridaRex.dat", true);
            ICCGUIUsb ptrUSBUtils = ndkInstance.getObject("PSCCGUIUtils.USB") as ICCGUIUsb;
            
            if (ptrUSBUtils != null)
            {
                if (COMUtils.FAILED(COMUtils.CallMethod(() => { ptrUSBUtils.RefreshListUsbDevices(usbRefrehListener); })))
                {
                    Logger.GetLogger().TraceMessage("USB_VACCINE_AREA", Logger.LogLevel.LOGLEVEL_ERROR, "Cannot get usb list");
                }
            }
        }

        /// <summary>
        /// Starts vaccination of the given drive. On a successful request the letter is marked in
        /// flight and the vaccinating panel is shown. The result arrives later through
        /// usbVaccineListener; on failure the panels are left as they were.
        /// </summary>
        public void vaccinate(USBListModel usbInfo)
        {
            NDKProxy ndkInstance = BridaRex.Utils.NDKProxy.getInstance("BridaRex.dat", true);
            ICCGUIUsb ptrUSBUtils = ndkInstance.getObject("PSCCGUIUtils.USB") as ICCGUIUsb;

            if (ptrUSBUtils != null)
            {
                if (COMUtils.FAILED(COMUtils.CallMethod(() => { ptrUSBUtils.CmdActionVaccinate(usbVaccineListener, usbInfo.Letter); })))
                {
                    Logger.GetLogger().TraceMessage("USB_VACCINE_AREA", Logger.LogLevel.LOGLEVEL_ERROR, "Error vaccinating usb");
                }
                else
                {
                    vaccinatingUSB.Add(usbInfo.Letter);
                    VaccinatingPanelVisible = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Records the letter for the next rebuild and picks a panel. Vaccinated drives show the
        /// vaccinated panel and leave the in-flight set. Other drives show the vaccinating panel if
        /// a request is in flight and the vaccinate panel if not.
        /// </summary>
        public void showVaccineInfo(USBListModel usbInfo)
        {
            lastSelectedLetter = usbInfo.Letter;

            if (usbInfo.Vaccinated == Visibility.Visible)
            {
                if (vaccinatingUSB.Contains(usbInfo.Letter))
                    vaccinatingUSB.Remove(usbInfo.Letter);
                VaccinatedPanelVisible = Visibility.Visible;
            }
            else
            {
                if (!vaccinatingUSB.Contains(usbInfo.Letter))
                {
                    VaccinatePanelVisible = Visibility.Visible;
                }
                else
                {
                    VaccinatingPanelVisible = Visibility.Visible;
                }
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Makes repeated Dispose calls do nothing after the first.
        /// </summary>
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    insertWatcher.Stop();
                    removeWatcher.Stop();

                    insertWatcher.Dispose();
                    removeWatcher.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because its Dispose(false) call would have nothing left
            // to do.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
