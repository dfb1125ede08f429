using GalaSoft.MvvmLight;
using PSCCGUIUtilsLib;
using BridaRex.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BridaRex.Models.Dashboards
{
    public class DashboardProtectionServiceModel : ModelBase
    {

        /// <summary>
        /// The instance is created once. Refreshes replace its items through SetItems instead of
        /// assigning a new collection, so existing bindings stay attached.
        /// </summary>
        private FastObservableCollection<ProtectionServiceStatusModel> listProtectionService = new FastObservableCollection<ProtectionServiceStatusModel>();
        /// <summary>
        /// A single worker is shared by every refresh, which is why Refresh checks IsBusy before
        /// starting it.
        /// </summary>
        private BackgroundWorker brUpdateListConfig = new BackgroundWorker();

        public FastObservableCollection<ProtectionServiceStatusModel> ListProtectionService {
            get { return listProtectionService; }
            set { Set(() => ListProtectionService, ref listProtectionService, value); }
        }
        
        // The Initialize() method normally is run in a Task. Note here that we override InitializeEx(),
        // also an asynchronous method but not a Task so InitializeAll() doesn't wait for it to finish.
        // This's useful for loading large amounts of data on background tasks while the application
        // is already loading the GUI. It also guarantees that the GUI is shown after base.Initialize()
        // is called, so we must make sure we call it before doing anything that takes too much time. 
        public override void InitializeEx()
        {
            base.InitializeEx();

            // Register BackgroundWorker functions
            brUpdateListConfig.DoWork += BrUpdateListConfig_DoWork;
            // The handlers are attached here, so InitializeEx must run only once per instance or
            // each run would add another pair of handlers.
            brUpdateListConfig.RunWorkerCompleted += BrUpdateListConfig_RunWorkerCompleted;

            // The first load is started only after the handlers above are attached, so its result
            // reaches RunWorkerCompleted.
            Refresh();
        }

        // InitializeAll() may call this method (can be overriden) to refresh data that is dynamic and it's 
        // loaded in the Initialize() or InitializeEx() methods
        public override void Refresh()
        {
            base.Refresh();
            // A refresh requested while the worker is still running is dropped rather than queued,
            // because RunWorkerAsync throws if the worker is busy.
            if (!brUpdateListConfig.IsBusy)
                brUpdateListConfig.RunWorkerAsync(); // Would be better to use a Task, but the definition of some global variable returns null unless BackgroudWorker is used
        }

        // This function is asynchronously executed on a BackgroundWorker. Is the function that gathers the information to be show on the dashboard
        // You should access the UI elements in the BrUpdateListConfig_RunWorkerCompleted()
        private void BrUpdateListConfig_DoWork(object sender, DoWorkEventArgs e)
        {
            // This runs on the worker thread. It reads ListProtectionService for the comparison
            // while the UI may be bound to that same collection.
            List<ProtectionServiceStatusModel> _adminToolsConfig = getAdminToolsConfig();
            // Without the admin-products object there is no list, and the current one is kept.
            if (_adminToolsConfig == null)
                return;

            // Set to the FastObservableCollection
            bool equals = _adminToolsConfig.Count == ListProtectionService.Count && !_adminToolsConfig.Except(ListProtectionService).Any() && !ListProtectionService.Except(_adminToolsConfig).Any();
            // Equality here is the model's Equals, which compares only protectionId and
            // ProtectionStatus. A change in label or MinervaMode alone does not count as a
            // difference.
            if (!equals)
                e.Result = _adminToolsConfig;
        }

        // This function is executed right after the above one gets completed (asynchronously)
        private void BrUpdateListConfig_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A null Result means either that nothing changed or that DoWork left no result, so
            // the collection keeps its current items.
            if (e.Result != null)
            {
                // This runs in the completion handler rather than in DoWork, so the bound
                // collection is changed from the context that started the worker.
                ListProtectionService.SetItems(e.Result as List<ProtectionServiceStatusModel>);
            }
        }

        private List<ProtectionServiceStatusModel> getAdminToolsConfig()
        {
            // Every object used below is obtained through this proxy by name, and each one is
            // null-checked before use.
            NDKProxy _proxy = NDKProxy.getInstance();
            ICCGUIAdminProductsUtils _adminTools = _proxy.getObject("PSCCGUIUtils.AdminProductsUtils") as ICCGUIAdminProductsUtils;
            // When the admin-products object is unavailable the method returns null instead of an
            // empty list.
            if (_adminTools != null)
            {
                // Array with the protection services (protection item) to check if they are installed
                PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS[] prots = {
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_ZEROTRUST_ENGINE,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_FILE_MONITORING,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_APP_CONTROL,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_EXCHANGE_ANTISPAM,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_ADVANCED_WEB_CONTROL,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_MAIL_MONITORING,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_WEB_MONITORING,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_DEVICE_MONITORING,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_ANTI_TAMPER,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_FIREWALL_ISOLATE_COMPUTER,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_FIREWALL,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_EXCHANGE_COTENTFILTER,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_EXCHANGE_MAILBOX,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_EXCHANGE_MONITORING,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_SAFEMODEWITHNETWORK_PROT,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_SCRIPT_STANDARD,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_SCRIPT_REPUTATION,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_EXPLOIT,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_DRIVER,
                   PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_NETWORK_ATTACK
                };

                uint protFlags = 0; // The product flags to display on the dashboard

                // Determine which protection services are installed by means of the config flags detailed above
                ICCGUIConfig config = _proxy.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
                if (config != null)
                {
                    // If the config read fails, protFlags stays 0 and the returned list is empty.
                    // The same holds when config is null.
                    COMUtils.CallMethod(() =>
                    {
                        // protFlags is a bit mask. Each protection id is tested against it with a
                        // bitwise AND, so every id in prots is expected to be a distinct flag
                        // value.
                        protFlags = Convert.ToUInt32(config.GetConfigValue(PSCCGuiUtilsDefs.PlatformConfigItems.CONFIG_ITEM_ADMIN_ENABLED_CFG_FLAGS));

                        // If the firewall has not been installed, then due to license changes there is a bug so it is added, So the user can see which is their status and activate it in this case. In case it has been defitively installed (no trial license this product is never installed in case there's a trial license) there are some corner cases that are ignored
                        if (!GlobalDataModel.Instance.LicenseData.GroupedData.IsExpired && 
                            GlobalDataModel.Instance.ProductInfoData.ProductPropertiesWithLicenseMerged["Firewall"].Enabled
                            || (GlobalDataModel.Instance.LicenseData.GroupedData.IsExpired && Convert.ToBoolean(GlobalDataModel.Instance.ProductInfoData.ProductProperties["HasFirewall"])
                            ))
                        {
                            // The firewall bit is forced on when a valid license enables the
                            // firewall, or when an expired license still reports HasFirewall. The
                            // entry is then listed even if the config value lacks it.
                            protFlags |= Convert.ToUInt32(PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_FIREWALL);
                        }
                    }, false);
                }

                // Filter and prepare models to display
                List<ProtectionServiceStatusModel> lstAdminTools = new List<ProtectionServiceStatusModel>();
                for (int i = 0; i < prots.Length; i++)
                {
                    // The output follows the order of prots, not the bit order of protFlags, so
                    // reordering prots changes the on-screen order.
                    if ((Convert.ToUInt32(prots[i]) & protFlags) > 0) // If the protection service is installed
                    {
                        ProtectionServiceStatusModel configProt = new ProtectionServiceStatusModel();
                        // The id is stored as the raw enum value so that Equals and GetHashCode
                        // can compare it as an int.
                        configProt.protectionId = (int)prots[i];

                        String strText = "";

                        // An id present in prots but missing from this switch gets an empty label.
                        switch (prots[i])
                        {
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_ZEROTRUST_ENGINE: 
                                strText = Translator.UANoTranslate("Zero-Trust protection");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_FILE_MONITORING:
                                strText = Translator.UANoTranslate("Antivirus de archivos");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_APP_CONTROL:
                                strText = Translator.UANoTranslate("Control de aplicaciones");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_EXCHANGE_ANTISPAM:
                                strText = Translator.UANoTranslate("Anti-spam Exchange Server");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_ADVANCED_WEB_CONTROL:
                                strText = Translator.UANoTranslate("Control de acceso a páginas Web");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_MAIL_MONITORING:
                                strText = Translator.UANoTranslate("Antivirus de correo");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_WEB_MONITORING:
                                strText = Translator.UANoTranslate("Antivirus para navegación web");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_DEVICE_MONITORING:
                                strText = Translator.UANoTranslate("Control de dispositivos");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_ANTI_TAMPER:
                                strText = Translator.UANoTranslate("Protección Anti-tamper");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_FIREWALL_ISOLATE_COMPUTER:
                                strText = Translator.UANoTranslate("Aislar este equipo");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_FIREWALL:
                                strText = Translator.UANoTranslate("Firewall");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_EXCHANGE_COTENTFILTER:
                                strText = Translator.UANoTranslate("Filtro de contenidos Exchange Server");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_EXCHANGE_MAILBOX:
                                strText = Translator.UANoTranslate("Antivirus Exchange Server (buzones)");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_EXCHANGE_MONITORING:
                                strText = Translator.UANoTranslate("Antivirus Exchange Server (transporte)");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_SAFEMODEWITHNETWORK_PROT:
                                strText = Translator.UANoTranslate("Arranque en modo seguro con red");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_SCRIPT_STANDARD:
                                strText = Translator.UANoTranslate("Script blocking");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_SCRIPT_REPUTATION:
                                strText = Translator.UANoTranslate("Anti-exploit");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_EXPLOIT:
                                strText = Translator.UANoTranslate("Vulnerable drivers");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_DRIVER:
                                strText = Translator.UANoTranslate("Network attack protection");
                                break;
                            case PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_NETWORK_ATTACK:
                                strText = Translator.UANoTranslate("Advanced security policies");
                                break;
                        }

                        configProt.protectionText = strText;

                        // If the status call fails, protectionStatus keeps its default of 0.
                        COMUtils.CallMethod(() =>
                        {
                            // This lambda captures the loop variable i. It is read while the loop
                            // is still on the same step, which assumes CallMethod invokes the
                            // delegate before returning.
                            configProt.protectionStatus = Convert.ToUInt32(_adminTools.GetProtectionStatus(prots[i]));
                        }, false);

                        // To check the minerva mode should be checked
                        if (prots[i] == PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_ZEROTRUST_ENGINE)
                        {
                            ICGUIMinerva minerva = _proxy.getObject("PSCCGUIUtils.Minerva") as ICGUIMinerva;
                            // Without the object, MinervaMode keeps its empty default.
                            if (minerva != null)
                            {
                                uint mode = 0;
                                // If GetMode fails, mode stays 0 and is shown as "Learning".
                                COMUtils.CallMethod(() =>
                                {
                                    mode = Convert.ToUInt32(minerva.GetMode());
                                }, false);

                                // Values 0 and 1 are mapped explicitly, and every other value is
                                // shown as "Lock".
                                switch (mode)
                                {
                                    case 0:
                                        configProt.MinervaMode = "Learning";
                                        break;
                                    case 1:
                                        configProt.MinervaMode = "Hardening";
                                        break;
                                    default:
                                        configProt.MinervaMode = "Lock";
                                        break;
                                }
                            }
                        }

                        lstAdminTools.Add(configProt);
                    }
                }
                return lstAdminTools;
            }
            else
                return null;
        }

        /// <summary>
        /// Item shown on the dashboard. Identity for change detection is the pair of protectionId
        /// and ProtectionStatus.
        /// </summary>
        public class ProtectionServiceStatusModel : ModelBase
        {
            public String protectionText = "";
            public string ProtectionText
            {
                get { return protectionText; }
                set { Set(() => ProtectionText, ref protectionText, value); }
            }
            
            public String minervaMode = "";
            public string MinervaMode
            {
                get { return minervaMode; }
                set { Set(() => MinervaMode, ref minervaMode, value); }
            }

            public uint protectionStatus = 0;
            public uint ProtectionStatus
            {
                get { return protectionStatus; }
                set { Set(() => ProtectionStatus, ref protectionStatus, value); }
            }

            /// <summary>
            /// The default id is the zero-trust engine until getAdminToolsConfig assigns the real
            /// one.
            /// </summary>
            public int protectionId = (int)PSCCGuiUtilsDefs.Adminproducts.PROTECTION_IDS.COM_PROT_ZEROTRUST_ENGINE;
                        
            /// <summary>
            /// Only ProtectionStatus and protectionId take part. Text and mode are ignored,
            /// matching GetHashCode, so equal items hash alike for Except.
            /// </summary>
            public override bool Equals(object obj)
            {
                // Null and other types fail the is check and return false.
                if (obj is ProtectionServiceStatusModel)
                {
                    ProtectionServiceStatusModel other = (obj as ProtectionServiceStatusModel);
                    return (ProtectionStatus == other.ProtectionStatus && protectionId == other.protectionId);
                }

                return false;
            }

            /// <summary>
            /// Worked example: for status 2 and id 5, 17*23 = 391, plus 2 gives 393, plus 5 gives
            /// 398.
            /// </summary>
            public override int GetHashCode()
            {
                // The unchecked block lets large status or id values wrap around instead of
                // throwing.
                unchecked
                {
                    int hash = 17; // Usually a prime number
                    // The cast keeps the low 32 bits of the uint, so a status above int.MaxValue
                    // becomes negative.
                    hash = hash * 23 + (int)ProtectionStatus;
                    hash += protectionId;

                    return hash;
                }
            }
        }

    }
}
