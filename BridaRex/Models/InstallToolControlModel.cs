/*
 * Mirrors the install state of one external tool, chosen by Id, for a view. RefreshInstallStatus
 * asks the ExternalTools object from the NDK proxy whether that tool is installed or installing.
 * The ToolInstalling setter turns that answer into whether the tool can run and whether the
 * first-execution notice shows. Refresh and each set of Id re-run the query.
 */
using System;
using System.Windows;
using PSCCGUIUtilsLib;
using BridaRex.Utils;

namespace BridaRex.Models {
    public class InstallToolControlModel : ModelBase
    {
        #region variables
        private Visibility ccFirstExecutionVisibility = Visibility.Collapsed;
        private bool      canExecuteTool     = true;
        private bool      toolInstalling     = false;
        private bool      installed = false;
        private String id = "";
        #endregion

       
        public InstallToolControlModel() {

            // Id is still empty here, so this query is skipped until Id is set.
            RefreshInstallStatus();
        }

        private void RefreshInstallStatus() {
            var  _ndkProxy=NDKProxy.getInstance("BridaRex.dat", true);

            ICCGUIExtTools ptrExtTools = _ndkProxy.getObject("PSCCGUIUtils.ExternalTools") as ICCGUIExtTools;
            // With no proxy object or an empty Id, the flags keep their current values.
            if (ptrExtTools != null && Id.Length > 0) {
                COMUtils.SUCCEEDED(COMUtils.CallMethod(() => {
                    Installed = Convert.ToBoolean(ptrExtTools.IsInstalled(Id));
                    ToolInstalling = Convert.ToBoolean(ptrExtTools.IsInstalling(Id));
                }, false));

            }


        }

        public override void Refresh() {
            base.Refresh();        
            RefreshInstallStatus();
        }

        #region Properties
        public Visibility CCFirstExecutionVisibility {
            get { return ccFirstExecutionVisibility; }
            set {Set(() => CCFirstExecutionVisibility, ref ccFirstExecutionVisibility, value); }
        }

        public Boolean CanExecuteTool {
            get { return canExecuteTool; }
            set {Set(() => CanExecuteTool, ref canExecuteTool, value); }
        }

        public Boolean ToolInstalling {
            get { return toolInstalling; }
            set {

                Set(() => ToolInstalling, ref toolInstalling, value);
                // Runs on every set, even when the value is unchanged. Installing true gives
                // CanExecuteTool false and a Visible notice; false gives true and Collapsed.
                if (toolInstalling)
                {
                    CanExecuteTool=false;
                    CCFirstExecutionVisibility=Visibility.Visible;
                }
                else
                {
                    CanExecuteTool=true;
                    CCFirstExecutionVisibility=Visibility.Collapsed;
                }
            }
        }

        public Boolean Installed {
            get { return installed; }
            set {Set(() => Installed, ref installed, value); }
        }

        public String Id {
            get { return id; }
            set {
                Set(() => Id, ref id, value);
                // Refreshes even when the Id is unchanged, so reassigning the same Id re-reads the
                // status.
                RefreshInstallStatus();
            }
        }
        #endregion
    }
}
