/*
 * Hosts navigation and dialogs. Navigation messages, config requests and command-line arguments
 * all end in a token. Navigate either opens a dialog for it or turns it into a view through
 * CreateView; the new view replaces the region's content, the outgoing token gets UnloadMessage
 * and the incoming one RefreshMessage. Each dialog Init message is caught here, the dialog is
 * created, and the message is resent so the dialog's own registration receives it before
 * ShowDialog. Closing the window unregisters it and finalizes the home AV panel model if one was
 * made.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using BridaRex.Models.Common;
using BridaRex.Models.Home.Panels;
using BridaRex.Utils;
using BridaRex.ViewModel;
using BridaRex.ViewModel.Dialogs;
using BridaRex.Views.Config;
using BridaRex.Views.Dashboards;
using BridaRex.Views.Dialogs;
using BridaRex.Views.Home.Panels;
using static BridaRex.Utils.MessengerTokens;
using static BridaRex.Utils.ProcessUtils.ProcessCommandArgs;

namespace BridaRex.Views
{
    /// <summary>
    /// The navigation host. Its region shows the home panels, a dashboard or a config frame by
    /// token, and each dialog's Init message opens that dialog over it. Tokens, frames and
    /// switches without a view in the console are ignored.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// UNKNOW means nothing has been shown yet, so the first navigation sends no UnloadMessage.
        /// </summary>
        private Tokens currentToken = Tokens.UNKNOW;
        /// <summary>
        /// Created on the first home navigation and reused afterwards, so InitializeEx runs once.
        /// OnClosed calls FinalizeEx on it.
        /// </summary>
        private HomePanelAvModel panelAvModel = null;
        /// <summary>
        /// True while OpenDialog resends an Init message. The resend reaches this window's own
        /// handler, and the flag keeps that handler from opening a second dialog.
        /// </summary>
        private bool forwarding = false;

        public MainWindow()
        {
            InitializeComponent();

            Messenger.Default.Register<NavigationHomeMessage>(this, msg => Navigate(msg.Id));
            Messenger.Default.Register<ShowOptionMessage>(this, msg => Navigate(msg.Option));
            Messenger.Default.Register<ConfigInitMessage>(this, ShowConfig);
            // The arguments come from the static CommandParams, not from the message itself.
            Messenger.Default.Register<CommandLineRefreshMessage>(this, msg => ApplyArguments(CommandLineRefreshMessage.CommandParams));
            Messenger.Default.Register<GlobalActionMessage>(this, GlobalAction);
            Messenger.Default.Register<InAppShopInitMessage>(this, msg => Navigate(Tokens.DASHBOARD_INAPPSHOP));
            Messenger.Default.Register<InAppUpsellingInitMessage>(this, msg => Navigate(Tokens.DASHBOARD_INAPPUPSEL));

            // The factories are lambdas, so each dialog is created only when its message arrives,
            // not at registration.
            Messenger.Default.Register<AddAllowDenyDomainsInitMessage>(this, msg => OpenDialog(msg, () => new AddAllowDenyDomainsDialogView()));
            Messenger.Default.Register<AddEditCategoryExtensionInitMessage>(this, msg => OpenDialog(msg, () => new AddEditCatExtensionDialogView()));
            Messenger.Default.Register<AddExtensionDialogInitMessage>(this, msg => OpenDialog(msg, () => new AddExtensionsDialogView()));
            Messenger.Default.Register<DeviceSettingsWindowInitMessage>(this, msg => OpenDialog(msg, () => new DialogDeviceSettingsView()));
            Messenger.Default.Register<PatchManagementScanReportInitMessage>(this, msg => OpenDialog(msg, () => new DialogPatchMgmtScanReportView()));
            Messenger.Default.Register<ProxyConfigInitMessage>(this, msg => OpenDialog(msg, () => new ProxyConfigDialogView()));
            Messenger.Default.Register<ReverTimerDialogInitMessage>(this, msg => OpenDialog(msg, () => new RevertAdminToolsConfigView()));
            Messenger.Default.Register<TuneupRegistryCleanInitMessage>(this, msg => OpenDialog(msg, () => new TuneupRegistryKeysCleanupDialogView()));
            Messenger.Default.Register<WifiAuditInitMessage>(this, msg => OpenDialog(msg, () => new WifiAuditDialogView()));
            Messenger.Default.Register<ReportsWindowInitMessage>(this, msg => OpenDialog(msg, () => new WifiReportsView()));
        }

        /// <summary>
        /// Dialogs without an Init message of their own are opened directly. Those with one are
        /// sent their message, which this window's handlers then turn into an open dialog.
        /// </summary>
        private void ApplyArguments(string[] args)
        {
            // Every argument is checked. For example, a home token followed by the AV config frame
            // navigates twice and leaves the config view shown.
            foreach (string arg in args)
            {
                Tokens token;
                ConfigFramesIds.CONFIG_FRAMES frame;
                // A home token is tried before a config frame, and both before the fixed switches.
                // For the audit switch the SSID and cache flag are looked up in the whole list, so
                // their position does not matter, and a null SSID becomes empty.
                if (StartArguments.HomeTokens.TryGetValue(arg, out token))
                    Messenger.Default.Send(new NavigationHomeMessage { Id = token });
                else if (StartArguments.ConfigFrames.TryGetValue(arg, out frame))
                    Messenger.Default.Send(new ConfigInitMessage(frame));
                else if (arg == PROCESS_ARGUMENT_ROOT_AUDIT)
                    Messenger.Default.Send(new WifiAuditInitMessage
                    {
                        SSID = StartArguments.GetValue(args, WifiAuditArguments.PROCESS_ARGUMENT_SSID) ?? string.Empty,
                        Cached = Array.IndexOf(args, WifiAuditArguments.PROCESS_ARGUMENT_USE_CACHE) >= 0
                    });
                else if (arg == PROCESS_ARGUMENT_REPORTS)
                    Messenger.Default.Send(new ReportsWindowInitMessage(this) { reportOption = StartArguments.GetValue(args, "/Report:") ?? string.Empty });
                else if (arg == PROCESS_ARGUMENT_PROXY_CONFIG)
                    Messenger.Default.Send(new ProxyConfigInitMessage());
                else if (arg == PROCESS_ARGUMENT_ROOT_TUNEUP_CLEAN)
                    OpenDialog(new TunepCleanDialogView());
                else if (arg == PROCESS_ARGUMENT_ROOT_BOOT_PROG_MGR)
                    OpenDialog(new TuneupProgramStartupMgrDialogView());
                else if (arg == StartArguments.VPN_LOGIN)
                    OpenDialog(new VPNLoginDialogView());
            }
        }

        private void Navigate(Tokens token)
        {
            // ABOUT and the firewall rules display open modal dialogs and never change
            // currentToken or the region.
            if (token == Tokens.ABOUT)
            {
                OpenDialog(new DialogAboutView());
                return;
            }
            if (token == Tokens.DIALOG_FIREWALLRULESDISPLAY)
            {
                DialogFirewallRulesDisplayViewModel rulesVM = new DialogFirewallRulesDisplayViewModel();
                Window rulesDialog = new DialogFirewallRulesDisplayView { DataContext = rulesVM };
                // Calling WindowClosed unregisters the dialog's view model from the messenger once
                // the dialog is gone.
                rulesDialog.Closed += (sender, e) => rulesVM.WindowClosed();
                OpenDialog(rulesDialog);
                return;
            }
            object view = CreateView(token);
            // An unknown token leaves the current view and token unchanged and sends no message.
            if (view == null)
                return;

            // The view that leaves is unloaded and the one that comes in refreshed, by token.
            if (currentToken != Tokens.UNKNOW)
                Messenger.Default.Send(new UnloadMessage(currentToken));
            currentToken = token;
            contentRegion.Content = view;
            // RefreshMessage goes out after the content is set, so the incoming view's view model
            // reloads for a view already in place. For example, DashboardUSBViewModel reloads its
            // drive list on DASHBOARD_USB.
            Messenger.Default.Send(new RefreshMessage(token));
        }

        private object CreateView(Tokens token)
        {
            switch (token)
            {
                case Tokens.HOME: return CreateHome();
                case Tokens.CONFIG_AV: return new ConfigAVView();
                case Tokens.CONFIG_APPCONTROL: return new ConfigAppControlView();
                case Tokens.DASHBOARD_ANTITHEFT: return new DashboardAntiTheftView();
                case Tokens.DASHBOARD_APPCONTROL: return new DashboardAppControlView();
                case Tokens.DASHBOARD_DARK_WEB_SCANNER: return new DashboardDarkWebScannerView();
                case Tokens.DASHBOARD_PREMIUM_SERVICES: return new DashboardPremiumServicesView();
                case Tokens.DASHBOARD_PROTECTION_SERVICE:
                    // This dashboard and the USB one use the locator's single view model, so
                    // returning to them reuses its state and registrations.
                    return new DashboardProtectionServiceView { DataContext = ((ViewModelLocator)FindResource("Locator")).DashboardProtectionServiceVM };
                case Tokens.DASHBOARD_SAFEBROWSING: return new DashboardSafeBrowsingView();
                case Tokens.DASHBOARD_DELETESECURE: return new DashboardSecureDeleteView();
                case Tokens.DASHBOARD_INAPPSHOP: return new DashboardShopInAppView();
                case Tokens.DASHBOARD_SHOP_VPN_INAPP: return new DashboardShopVPNInAppView();
                case Tokens.DASHBOARD_SUPPORT:
                // Both support tokens show the same view.
                case Tokens.TECH_SUPPORT: return new DashboardTechSupportView();
                case Tokens.DASHBOARD_TUNEUP: return new DashboardTuneUpView();
                case Tokens.DASHBOARD_USB:
                    return new DashboardUSBView { DataContext = ((ViewModelLocator)FindResource("Locator")).DashboardUSBVM };
                case Tokens.DASHBOARD_INAPPUPSEL: return new DashboardUpsellingInAppView();
                case Tokens.DASHBOARD_VPN: return new DashboardVPNView();
                case Tokens.DASHBOARD_VIRTUALKEY: return new DashboardVirtualKeyboardView();
                case Tokens.DASHBOARD_WIFI: return new DashboardWifiView();
                default: return null;
            }
        }

        /// <summary>
        /// The home dashboard holds one panel view per id in PSPanels.dat that has a view.
        /// </summary>
        private object CreateHome()
        {
            WrapPanel panels = new WrapPanel();
            // Panel ids without a view are skipped, and only PCOP_AVFW yields a panel. A list
            // naming it twice gets two panels bound to the one model.
            foreach (string id in GlobalDataModel.Instance.HomePanelsData.PanelList)
            {
                if (id == PanelsIds.PCOP_AVFW)
                {
                    if (panelAvModel == null)
                    {
                        panelAvModel = new HomePanelAvModel();
                        panelAvModel.InitializeEx();
                    }
                    panels.Children.Add(new HomePanelPCOPAVFW { DataContext = panelAvModel });
                }
            }
            return new DashboardMainView { Content = panels };
        }

        private void ShowConfig(ConfigInitMessage msg)
        {
            // Only the AV and application control frames map to a token; other frames do nothing.
            if (msg.InitScreen == ConfigFramesIds.CONFIG_FRAMES.AV)
                Navigate(Tokens.CONFIG_AV);
            else if (msg.InitScreen == ConfigFramesIds.CONFIG_FRAMES.APP_CONTROL)
                Navigate(Tokens.CONFIG_APPCONTROL);
        }

        private void GlobalAction(GlobalActionMessage msg)
        {
            // Either action closes this window, which then runs OnClosed.
            if (msg.action == GlobalActionMessage.TAction.eRequireCloseWindow || msg.action == GlobalActionMessage.TAction.eClosingMainWindow)
                Close();
        }

        /// <summary>
        /// As the code's own openers do, the dialog is created before its Init message reaches
        /// it, so the message is sent again once the dialog exists.
        /// </summary>
        private void OpenDialog<T>(T msg, Func<Window> createDialog)
        {
            // The resent message re-enters this same handler, which returns here instead of
            // creating another dialog.
            if (forwarding)
                return;
            Window dialog = createDialog();
            forwarding = true;
            Messenger.Default.Send(msg);
            // Cleared before the modal ShowDialog, so a dialog opened from inside this one can
            // still forward its own message.
            forwarding = false;
            OpenDialog(dialog);
        }

        /// <summary>
        /// In an /App mode the main window is never shown, so the dialog has no owner.
        /// </summary>
        private void OpenDialog(Window dialog)
        {
            dialog.ShowDialog(IsVisible ? this : null);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Unregistering first stops further navigation and dialog messages from reaching a
            // closing window.
            Messenger.Default.Unregister(this);
            // Only a model made by a home navigation needs finalizing.
            if (panelAvModel != null)
                panelAvModel.FinalizeEx();
            base.OnClosed(e);
        }
    }
}
