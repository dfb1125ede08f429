/*
 * Drives one tool tile: it checks through the NDK proxy's external-tools COM object whether the
 * tool with LocalData.Id is installed, then launches it or starts an install. ExportedData pairs a
 * fresh per-tile model with the shared GlobalDataModel singleton. Install progress travels between
 * tiles as InstallToolMessage broadcasts on the messenger. LaunchTool sends INSTALLING, and
 * DownloadCallback sends INSTALLED or NOT_INSTALLED and then calls LaunchTool again, while each
 * tile's InstallingToolMessage reacts to messages about other tools. RefreshMessage tokens reload
 * a tile's model only for the matching tool Id.
 */
using System;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using NdkCoreApiLib;

using BridaRex.Models;
using BridaRex.Utils;
using BridaRex.Models.Listeners;
using System.Windows.Input;
using static BridaRex.Utils.MessengerTokens;

namespace BridaRex.ViewModel
{
    public class InstallToolControlViewModel : ViewModelBase
    {
        public ExportedData dataModel = null;


        public class ExportedData : ObservableObject
        {
            public InstallToolControlModel localDataModel = null;

            public GlobalDataModel globalDataModel = null;

            public ExportedData()
            {
                localDataModel = new InstallToolControlModel();

                globalDataModel = GlobalDataModel.Instance;
            }

            public GlobalDataModel GlobalData
            {
                get { return globalDataModel; }
                set { globalDataModel = value; }
            }

            public InstallToolControlModel LocalData
            {
                get { return localDataModel; }
                set { localDataModel = value; }
            }
        }

        public ICommand LaunchToolCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the InstallToolControlViewModel class.
        /// </summary>
        public InstallToolControlViewModel()
        {
            Logger.GetLogger().TraceMessage("GENERAL_CONFIG_AREA", Logger.LogLevel.Error, "InstallToolControlViewModel() -> Constructor");

            LaunchToolCommand = new RelayCommand(LaunchTool);

            MessengerInstance.Register<RefreshMessage>(
               this,
               (obj) =>
               {
                   Refresh(obj);
               });

            // Every instance registers, so each tile receives the INSTALLING and completion
            // messages sent by any tile, including its own.
            MessengerInstance.Register<InstallToolMessage>(
               this,
               (obj) =>
               {
                   InstallingToolMessage(obj);
               });

            dataModel = new InstallToolControlViewModel.ExportedData();
        }

        void InstallingToolMessage(InstallToolMessage obj)
        {
            if (obj != null)
            {
                // Messages about this tile's own Id are ignored, as are all messages arriving at
                // the VirtualKey and PasswordManagement tiles.
                if (obj.id != dataModel.LocalData.Id
                    && dataModel.localDataModel.Id != "VirtualKey"
                    && dataModel.localDataModel.Id != "PasswordManagement")
                {
                    if (obj.status == InstallToolMessage.STATUS.INSTALLING)
                        dataModel.LocalData.ToolInstalling = true;

                    // The else belongs to this test alone, so INSTALLING sets ToolInstalling and
                    // then also refreshes the model, while NOT_INSTALLED only refreshes.
                    if (obj.status == InstallToolMessage.STATUS.INSTALLED)
                    {
                        dataModel.LocalData.ToolInstalling = false;
                        dataModel.LocalData.Installed = true;
                    }
                    else
                        dataModel.localDataModel.Refresh();
                }
            }


        }


        void Refresh(RefreshMessage obj)
       {
            if (obj != null)
            {
                // Only these four token and Id pairs trigger a refresh. For example, a
                // DASHBOARD_DELETESECURE message reloads only the tile whose Id is SecureDelete,
                // and any other token is ignored.
                if ((obj.TokenId == Tokens.DASHBOARD_VIRTUALKEY && dataModel.LocalData.Id == "VirtualKey") ||
                    (obj.TokenId == Tokens.DASHBOARD_FILE_ENCRYPTION && dataModel.LocalData.Id == "FileEncryption") ||
                    (obj.TokenId == Tokens.DASHBOARD_DELETESECURE && dataModel.LocalData.Id == "SecureDelete") || 
                    (obj.TokenId == Tokens.DASHBOARD_PASS_MGMT && dataModel.LocalData.Id == "PasswordManagement"))
            {
                dataModel.LocalData.Refresh();
            }
            }
        }

        public ExportedData DataModel
        {
            get { return dataModel; }
            set { dataModel = value; }
        }

        public void LaunchTool()
        {
            NDKProxy p = NDKProxy.getInstance("PSUAConsole.dat", true);

            bool ret = false;

            if (DataModel.LocalData.Id == "PasswordManagement")
            {
                // With a password-manager VersionType above 1 the tool opens through the URL
                // launcher instead, and the method returns here whether or not that launch
                // succeeded. Lower version types fall through to the external-tools path.
                if (GlobalDataModel.Instance.ProductInfoData.ProductPropertiesWithLicenseMerged["PasswordManager"].VersionType > 1L)
                {
                    PSCCGUIUtilsLib.ICCGUIUrls ptrURLLauncher = p.getObject("PSCCGUIUtils.Urls") as PSCCGUIUtilsLib.ICCGUIUrls;
                    if (ptrURLLauncher != null)
                    {
                        object ptrURL = p.getObject("LaunchPasswordManagerAction");
                        if (ptrURL != null)
                        {
                            ret = COMUtils.SUCCEEDED(COMUtils.CallMethod(() => { ptrURLLauncher.LaunchUrl(null, null, null, ptrURL); }, false));
                        }
                    }
                    return;
                }
            }

            PSCCGUIUtilsLib.ICCGUIExtTools ptrExtTools = p.getObject("PSCCGUIUtils.ExternalTools") as PSCCGUIUtilsLib.ICCGUIExtTools;
            if (ptrExtTools != null)
            {
                ret = COMUtils.SUCCEEDED(COMUtils.CallMethod(() =>
                {
                    DataModel.localDataModel.Installed = (bool)ptrExtTools.IsInstalled(DataModel.LocalData.Id);

                    if (DataModel.localDataModel.Installed)
                    {
                        // FileEncryption and SecureDelete are only checked for installation; they
                        // count as success without a Launch call.
                        if ( (DataModel.LocalData.Id != "FileEncryption" && DataModel.LocalData.Id != "SecureDelete"))
                        {
                            ret = COMUtils.SUCCEEDED(COMUtils.CallMethod(() => { ptrExtTools.Launch(DataModel.LocalData.Id); }, false));
                        }
                        else
                        {
                            ret = true;
                        }
                    }
                    else
                    {
                        GenericListener downloadListener = new GenericListener();
                        // The listener's notification is what later runs DownloadCallback, which
                        // finishes the install flow.
                        downloadListener.NotifCallback += DownloadCallback;

                        ret = COMUtils.SUCCEEDED(COMUtils.CallMethod(() => { ptrExtTools.Install(DataModel.LocalData.Id, downloadListener); }, false));

                        if (ret)
                        {
                            // Set only when Install returned success; the broadcast lets the other
                            // tiles react through InstallingToolMessage.
                            DataModel.localDataModel.ToolInstalling = true;

                            InstallToolMessage msg = new InstallToolMessage();
                            msg.id = dataModel.localDataModel.Id;
                            msg.status = InstallToolMessage.STATUS.INSTALLING;

                            MessengerInstance.Send<InstallToolMessage>(msg);
                        }
                    }
                }, false));

                // ret now holds the result of the outer CallMethod, which replaces any value the
                // inner calls assigned, so this log reflects that wrapper call.
                if (!ret)
                    Logger.GetLogger().TraceMessage("LANG_MODEL_AREA", Logger.LogLevel.Error, "Error registering suscriptor");
                else
                    Logger.GetLogger().TraceMessage("LANG_MODEL_AREA", Logger.LogLevel.Error, "Install ok");
            }
        }

        public void DownloadCallback(INDKEvent ndkEvent)
        {
            // Cleared first, so the tile leaves the installing state even when the proxy object is
            // missing or the Id is empty and nothing else runs.
            DataModel.localDataModel.ToolInstalling = false;

            NDKProxy p = NDKProxy.getInstance("PSUAConsole.dat", true);
            PSCCGUIUtilsLib.ICCGUIExtTools ptrExtTools = p.getObject("PSCCGUIUtils.ExternalTools") as PSCCGUIUtilsLib.ICCGUIExtTools;
            if ((ptrExtTools != null) && (DataModel.LocalData.Id.Length > 0))
            {
                // If this call fails, Installed keeps its previous value and the message below is
                // built from it.
                COMUtils.CallMethod(() => { DataModel.localDataModel.Installed = Convert.ToBoolean(ptrExtTools.IsInstalled(DataModel.LocalData.Id)); }, false);

                InstallToolMessage msg = new InstallToolMessage();
                msg.id = dataModel.localDataModel.Id;
                msg.status = DataModel.localDataModel.Installed ? InstallToolMessage.STATUS.INSTALLED : InstallToolMessage.STATUS.NOT_INSTALLED;

                MessengerInstance.Send<InstallToolMessage>(msg);

                if (DataModel.localDataModel.Installed)
                {
                    // Relaunching re-runs LaunchTool, which now finds the tool installed and
                    // starts it, or for FileEncryption and SecureDelete simply succeeds.
                    LaunchTool();
                }
            }
        }
    }
}
