/*
 * Holds one shared set of application models, each created lazily on the first read of its
 * property and then initialized with InitializeEx, with verbose log lines around both steps. The
 * model references live in static fields, so every reader sees the same objects, and the setters
 * route changes through the base class's Set. Access goes through the Instance property, whose
 * first read builds the object, and the constructor subscribes it to global action messages. A
 * close-application message then finalizes every model that has already been created.
 */
using BridaRex.Models;
using PSUAConsole.MessengerTokens;
using BridaRex.Models.Globals;

namespace BridaRex.Utils
{
    public class GlobalDataModel : ModelBase
    {
        /// <summary>
        /// Single shared instance; it stays null until the Instance getter first runs, and nothing
        /// here clears it.
        /// </summary>
        static GlobalDataModel instance;

        /// <summary>
        /// Has no access modifier, so it is private and only the Instance getter can call it.
        /// Registering with the default messenger here puts the close handler in place before
        /// InitializeEx runs.
        /// </summary>
        GlobalDataModel()
        {            
            // subscribe to General Actions
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<GlobalActionMessage>(this, GlobalAction);
        }

        /// <summary>
        /// Receives every GlobalActionMessage sent on the default messenger but acts only on
        /// eCloseApplication; other actions have no effect.
        /// </summary>
        private void GlobalAction(GlobalActionMessage obj)
        {
            if (obj.action == GlobalActionMessage.TAction.eCloseApplication)
            {
                FinalizeEx();
            }
        }

        /// <summary>
        /// Lazy singleton: the first read constructs, stores and initializes the object, and every
        /// later read returns that same object with no further work.
        /// </summary>
        public static GlobalDataModel Instance
        {
            get
            {
                if (instance == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create GlobalDataModel instance");
                    // Stored before InitializeEx is called, so a read of Instance made during
                    // initialization returns this object instead of constructing a second one.
                    instance = new GlobalDataModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor GlobalDataModel instance");
                    // Runs after the constructor's messenger registration, so a close message
                    // arriving during initialization would already reach GlobalAction.
                    instance.InitializeEx();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx GlobalDataModel instance");
                }

                return instance;
            }
        }

        /// <summary>
        /// Left empty: no model is built up front, and each one is built by its own property on
        /// first read.
        /// </summary>
        public override void InitializeEx()
        {
        }

        /// <summary>
        /// Uses the backing fields, not the properties, so models that were never read stay null
        /// and are skipped instead of being created only to be finalized.
        /// </summary>
        public override void FinalizeEx()
        {
            // The fields are not reset afterwards, so a property read after finalization returns
            // the finalized model rather than a new one.
            if (langModelObj != null) langModelObj.FinalizeEx();
            if (translateModelObj != null) translateModelObj.FinalizeEx();
            if (screenModelObj != null) screenModelObj.FinalizeEx();
            if (whiteMarkModelObj != null) whiteMarkModelObj.FinalizeEx();
            if (imageResourcesObj != null) imageResourcesObj.FinalizeEx();
            if (productInfoModelObj != null) productInfoModelObj.FinalizeEx();
            if (serviceHelathModelObj != null) serviceHelathModelObj.FinalizeEx();
            if (homePanelsModelObj != null) homePanelsModelObj.FinalizeEx();
            if (licenseModelObj != null) licenseModelObj.FinalizeEx();
        }

        // Models

        private static WhiteMarkModel whiteMarkModelObj = null;
        /// <summary>
        /// Pattern shared by every model property below: the getter creates the model on first
        /// read, stores it in the static field, then calls InitializeEx once; later reads return
        /// the stored model.
        /// </summary>
        public WhiteMarkModel WhiteMarkData
        {
            get
            {
                // Checks the shared static field, so the model is built once per process unless a
                // setter stores null, in which case the next read builds and initializes a fresh
                // one.
                if (whiteMarkModelObj == null)
                {
                    // The log lines before construction, after construction and after InitializeEx
                    // show in a verbose trace which of the three steps a failing creation reached.
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create WhiteMarkModel instance");
                    whiteMarkModelObj = new WhiteMarkModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor WhiteMarkModel instance");
                    // If InitializeEx throws, the exception reaches the caller while the field
                    // already holds the model, so the next read returns it without retrying
                    // initialization.
                    whiteMarkModelObj.InitializeEx();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx WhiteMarkModel instance");
                }
                return whiteMarkModelObj;
            }

            set
            {
                // Hands storing to the base class's Set along with the property expression and the
                // static field; a model assigned here is never passed through InitializeEx by this
                // class.
                Set(() => WhiteMarkData, ref whiteMarkModelObj, value);
            }
        }

        /// <summary>
        /// Static like every model field, so the value is shared across instances and can be
        /// replaced through any instance's setter.
        /// </summary>
        private static ScreenModel screenModelObj = null;
        public ScreenModel ScreenData
        {
            get
            {
                if (screenModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create ScreenModel instance");
                    screenModelObj = new ScreenModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor ScreenModel instance");
                    screenModelObj.InitializeEx();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx ScreenModel instance");
                }
                return screenModelObj;
            }
            set
            {
                Set(() => ScreenData, ref screenModelObj, value);
            }
        }

        /// <summary>
        /// Backs LangData, which is declared further down; it sits beside TranslateData only by
        /// position.
        /// </summary>
        private static LangModel langModelObj = null;
        /// <summary>
        /// Reads and writes translateModelObj, declared after this property; static fields are
        /// usable regardless of declaration order.
        /// </summary>
        public TranslateStringsModel TranslateData
        {
            get
            {
                if (translateModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create TranslateStringsModel instance");
                    translateModelObj = new TranslateStringsModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor TranslateStringsModel instance");
                    translateModelObj.InitializeEx();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx TranslateStringsModel instance");
                }
                return translateModelObj;
            }

            set
            {
                Set(() => TranslateData, ref translateModelObj, value);
            }
        }

        /// <summary>
        /// Backs TranslateData above, not the LangData property that follows it.
        /// </summary>
        private static TranslateStringsModel translateModelObj = null;
        public LangModel LangData
        {
            get
            {
                if (langModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create LangModel instance");
                    langModelObj = new LangModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor LangModel instance");
                    langModelObj.InitializeEx();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx LangModel instance");
                }
                return langModelObj;
            }

            set
            {
                Set(() => LangData, ref langModelObj, value);
            }
        }

        private static ImagesResourceModel imageResourcesObj = null;
        /// <summary>
        /// Each property's getter and setter touch only its own field, so reading one model never
        /// creates or initializes another.
        /// </summary>
        public ImagesResourceModel ImagesResource
        {
            get
            {
                if (imageResourcesObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create ImagesResourceModel instance");
                    imageResourcesObj = new ImagesResourceModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor ImagesResourceModel instance");
                    imageResourcesObj.InitializeEx();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx ImagesResourceModel instance");
                }
                return imageResourcesObj;
            }

            set
            {
                Set(() => ImagesResource, ref imageResourcesObj, value);
            }
        }

        private static ProductInfoModel productInfoModelObj = null;
        public ProductInfoModel ProductInfoData
        {
            get
            {
                if (productInfoModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create ProductInfoModel instance");
                    productInfoModelObj = new ProductInfoModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor ProductInfoModel instance");
                    productInfoModelObj.InitializeEx();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx ProductInfoModel instance");
                }
                return productInfoModelObj;
            }

            set
            {
                Set(() => ProductInfoData, ref productInfoModelObj, value);
            }
        }

        private static ServicesHealthModel serviceHelathModelObj = null;
        /// <summary>
        /// Property reads create this model, but FinalizeEx reads the field instead, so shutdown
        /// never triggers its creation.
        /// </summary>
        public ServicesHealthModel ServiceHealthData
        {
            get
            {
                if (serviceHelathModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create ServicesHealthModel instance");
                    serviceHelathModelObj = new ServicesHealthModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor ServicesHealthModel instance");
                    serviceHelathModelObj.InitializeEx();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx ServicesHealthModel instance");
                }
                return serviceHelathModelObj;
            }

            set
            {
                Set(() => ServiceHealthData, ref serviceHelathModelObj, value);
            }
        }

        private static HomePanelsModel homePanelsModelObj = null;
        public HomePanelsModel HomePanelsData
        {
            get
            {
                if (homePanelsModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create WhiteMarkModel instance");
                    homePanelsModelObj = new HomePanelsModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor WhiteMarkModel instance");
                    homePanelsModelObj.InitializeEx();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx WhiteMarkModel instance");
                }
                return homePanelsModelObj;
            }

            set
            {
                Set(() => HomePanelsData, ref homePanelsModelObj, value);
            }
        }

        private static LicenseModel licenseModelObj = null;
        /// <summary>
        /// Assigning through this setter replaces the shared static license model for every reader,
        /// including code that read the old one earlier and still holds it.
        /// </summary>
        public LicenseModel LicenseData
        {
            get
            {
                if (licenseModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create LicenseModel instance");
                    licenseModelObj = new LicenseModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor LicenseModel instance");
                    licenseModelObj.InitializeEx();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx LicenseModel instance");
                }
                return licenseModelObj;
            }

            set
            {
                Set(() => LicenseData, ref licenseModelObj, value);
            }
        }

        private static PerformanceModel performanceObj = null;
        /// <summary>
        /// Assigning null through the setter discards the stored model, so the next read constructs
        /// and initializes a new PerformanceModel.
        /// </summary>
        public PerformanceModel PerformanceObj
        {
            get
            {
                if (performanceObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create PerformanceModel instance");
                    performanceObj = new PerformanceModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor PerformanceModel instance");
                    performanceObj.InitializeEx();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx PerformanceModel instance");
                }
                return performanceObj;
            }

            set
            {
                Set(() => PerformanceObj, ref performanceObj, value);
            }
        }

        private static SystemPropertiesModel systemPropertiesObj = null;
        public SystemPropertiesModel SystemPropertiesObj
        {
            get
            {
                if (systemPropertiesObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create PerformanceModel instance");
                    systemPropertiesObj = new SystemPropertiesModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor PerformanceModel instance");
                    systemPropertiesObj.InitializeEx();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx PerformanceModel instance");
                }
                return systemPropertiesObj;
            }

            set
            {
                Set(() => SystemPropertiesObj, ref systemPropertiesObj, value);
            }
        }
    }
}
