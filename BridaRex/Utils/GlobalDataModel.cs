/*
 * Keeps one shared object that lazily builds and caches the application's data models. The first
 * read of Instance constructs it, and construction subscribes it to MVVM Light Messenger global
 * action messages. Each model property creates its model, runs its InitializeEx and caches it in a
 * static field the first time it is read. An eCloseApplication message calls FinalizeEx, which
 * finalizes the models created so far in a fixed order. Verbose trace lines around each
 * construction and initialization show in the log which step was reached last.
 */
using GalaSoft.MvvmLight.Messaging;
using BridaRex.Models;
using BridaRex.Models.Globals;

namespace BridaRex.Utils
{
    public class GlobalDataModel : ModelBase
    {
        /// <summary>
        /// Private, so Instance is the only way the class is built; the registration uses this
        /// object as recipient and routes every GlobalActionMessage to GlobalAction.
        /// </summary>
        private GlobalDataModel()
        {
            Messenger.Default.Register<MessengerTokens.GlobalActionMessage>(this, GlobalAction);
        }

        private void GlobalAction(MessengerTokens.GlobalActionMessage obj)
        {
            // Any other action in a GlobalActionMessage is ignored.
            if (obj.action == MessengerTokens.GlobalActionMessage.TAction.eCloseApplication)
                FinalizeEx();
        }

        private static GlobalDataModel instance = null;
        /// <summary>
        /// The field is assigned before InitializeEx runs, so a read of Instance made during
        /// initialization returns this object instead of building a second one.
        /// </summary>
        public static GlobalDataModel Instance { get
            {
                if (instance == null)
                {
                        // The three trace lines bracket the constructor, which includes the
                        // messenger registration, and then InitializeEx, so a log with a "Before"
                        // line and no matching "After" line shows which step did not complete.
                        Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create GlobalDataModel instance");
                        instance = new GlobalDataModel();
                        Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor GlobalDataModel instance");
                        instance.InitializeEx();
                        Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx GlobalDataModel instance");
                }
                return instance;
            } }

        #region METHODS
        
        /// <summary>
        /// Nothing is set up in advance; each model is built the first time its property is read.
        /// </summary>
        public override void InitializeEx() { }
        /// <summary>
        /// Null checks skip models that were never read, so closing never creates a model just to
        /// finalize it. For example, if only LangData and TranslateData were read, closing
        /// finalizes those two, language first. The fields are not cleared, so reading a property
        /// afterwards returns the finalized object rather than a new one.
        /// </summary>
        public override void FinalizeEx()
        {            
           // Language data is finalized first and the theme last; this is the only ordering
           // between models that the class sets.
           if(langModelObj != null)  langModelObj.FinalizeEx();
           if (translateModelObj != null)  translateModelObj.FinalizeEx();
           if (screenModelObj != null)  screenModelObj.FinalizeEx();
           if (whiteMarkModelObj != null)  whiteMarkModelObj.FinalizeEx();
           if (imageResourcesObj != null)  imageResourcesObj.FinalizeEx();
           if (productInfoModelObj != null)  productInfoModelObj.FinalizeEx();
           if (serviceHelathModelObj != null)  serviceHelathModelObj.FinalizeEx();
           if (homePanelsModelObj != null)  homePanelsModelObj.FinalizeEx();
           if (licenseModelObj != null)  licenseModelObj.FinalizeEx();
           if (systemPropertiesObj != null)  systemPropertiesObj.FinalizeEx();
           if (performanceObj != null)  performanceObj.FinalizeEx();
           if (backgroundsData != null)  backgroundsData.FinalizeEx();
           if (themeModelObj != null)  themeModelObj.FinalizeEx();
        }

        #endregion METHODS

        #region VARIABLES
        /// <summary>
        /// The backing fields are static, but only the private constructor and Instance create the
        /// class, so one set of models is shared by every reader.
        /// </summary>
        private static WhiteMarkModel whiteMarkModelObj = null;
        /// <summary>
        /// Every model property follows the same pattern: on a null field it constructs, logs,
        /// calls InitializeEx, logs again, and caches the result; later reads return the cached
        /// object.
        /// </summary>
        public WhiteMarkModel WhiteMarkData
        {
            get
            {
                if (whiteMarkModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create WhiteMarkModel instance");
                    whiteMarkModelObj = new WhiteMarkModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor WhiteMarkModel instance");
                    whiteMarkModelObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx WhiteMarkModel instance");
                }
                return whiteMarkModelObj;
            }
            // A model passed to a setter is stored as it is and gets no InitializeEx call from
            // this class; setting null makes the next read build and initialize a fresh model.
            set { Set(() => WhiteMarkData, ref whiteMarkModelObj, value); }
        }

        /// <summary>
        /// Finalized twelfth, just before the theme model.
        /// </summary>
        private static BackgroundImagesModel backgroundsData = null;
        public BackgroundImagesModel BackgroundsData
        {
            get
            {
                if (backgroundsData == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create BackgroundImagesModel instance");
                    backgroundsData = new BackgroundImagesModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor BackgroundImagesModel instance");
                    backgroundsData.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx BackgroundImagesModel instance");
                }
                return backgroundsData;
            }
            // The lambda names the property for the base-class Set helper, which stores the value
            // in the referenced static field.
            set { Set(() => BackgroundsData, ref backgroundsData, value); }
        }

        /// <summary>
        /// Finalized third, after the language and translation models.
        /// </summary>
        private static ScreenModel screenModelObj = null;
        public ScreenModel ScreenData
        { get {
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
            set { Set(() => ScreenData, ref screenModelObj, value); } }

        /// <summary>
        /// Finalized second, right after LangData.
        /// </summary>
        private static TranslateStringsModel translateModelObj = null;
        public TranslateStringsModel TranslateData
        { get {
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
            set { Set(() => TranslateData, ref translateModelObj, value); } }

        /// <summary>
        /// Finalized first in FinalizeEx even though it is declared later than several other
        /// models.
        /// </summary>
        private static LangModel langModelObj = null;
        public LangModel LangData
        { get {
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
            set { Set(() => LangData, ref langModelObj, value); } }

        /// <summary>
        /// Finalized fifth, after the white mark model.
        /// </summary>
        private static ImagesResourceModel imageResourcesObj = null;
        public ImagesResourceModel ImagesResource
        { get {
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
            set { Set(() => ImagesResource, ref imageResourcesObj, value); } }

        /// <summary>
        /// Finalized sixth.
        /// </summary>
        private static ProductInfoModel productInfoModelObj = null;
        public ProductInfoModel ProductInfoData
        { get {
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
            set { Set(() => ProductInfoData, ref productInfoModelObj, value); } }

        /// <summary>
        /// Backs ServiceHealthData and is finalized seventh.
        /// </summary>
        private static ServicesHealthModel serviceHelathModelObj = null;
        public ServicesHealthModel ServiceHealthData
        { get {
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
            set { Set(() => ServiceHealthData, ref serviceHelathModelObj, value); } }

        /// <summary>
        /// Finalized eighth.
        /// </summary>
        private static HomePanelsModel homePanelsModelObj = null;
        public HomePanelsModel HomePanelsData
        { get {
                if (homePanelsModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create HomePanelsModel instance");
                    homePanelsModelObj = new HomePanelsModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor HomePanelsModel instance");
                    homePanelsModelObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx HomePanelsModel instance");
                }
                return homePanelsModelObj;
            }
            set { Set(() => HomePanelsData, ref homePanelsModelObj, value); } }

        /// <summary>
        /// Finalized ninth.
        /// </summary>
        private static LicenseModel licenseModelObj = null;
        public LicenseModel LicenseData
        { get {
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
            set { Set(() => LicenseData, ref licenseModelObj, value); } }

        /// <summary>
        /// The property shares the name PerformanceObj with its purpose, not with this field; this
        /// model is finalized eleventh, after the system properties model even though it is
        /// declared before it.
        /// </summary>
        private static PerformanceModel performanceObj = null;
        public PerformanceModel PerformanceObj
        { get {
                if (performanceObj==null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create PerformanceModel instance");
                    performanceObj = new PerformanceModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor PerformanceModel instance");
                    performanceObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx PerformanceModel instance");
                }
                return performanceObj;
            }
            set { Set(() => PerformanceObj, ref performanceObj, value); } }

        /// <summary>
        /// Finalized tenth, before the performance model.
        /// </summary>
        private static SystemPropertiesModel systemPropertiesObj = null;
        public SystemPropertiesModel SystemPropertiesObj
        { get {
                if (systemPropertiesObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create SystemPropertiesModel instance");
                    systemPropertiesObj = new SystemPropertiesModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor SystemPropertiesModel instance");
                    systemPropertiesObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx SystemPropertiesModel instance");
                }
                return systemPropertiesObj;
            }
            set { Set(() => SystemPropertiesObj, ref systemPropertiesObj, value); } }

        /// <summary>
        /// Created and cached like the other models, but FinalizeEx does not call its FinalizeEx.
        /// </summary>
        private static NewsModel newsModelObj = null;
        public NewsModel NewsModelObj
        { get {
                if (newsModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create NewsModel instance");
                    newsModelObj = new NewsModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor NewsModel instance");
                    newsModelObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx NewsModel instance");
                }
                return newsModelObj;
            }
            set { Set(() => NewsModelObj, ref newsModelObj, value); } }

        /// <summary>
        /// Like the news model, it is cached here but left out of the FinalizeEx sequence.
        /// </summary>
        private static VPNModel vpnModelObj = null;
        public VPNModel VPNModelObj
        { get { 
                if (vpnModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create VPNModel instance");
                    vpnModelObj = new VPNModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor VPNModel instance");
                    vpnModelObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx VPNModel instance");
                }
                return vpnModelObj;
            }
            set { Set(() => VPNModelObj, ref vpnModelObj, value); } }

        /// <summary>
        /// Finalized last in FinalizeEx.
        /// </summary>
        private static ThemeModel themeModelObj = null;
        public ThemeModel ThemeModelObj
        { get {
                if (themeModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "Before create ThemeModel instance");
                    themeModelObj = new ThemeModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After constructor ThemeModel instance");
                    themeModelObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA", Logger.LogLevel.Verbose, "After InitializeEx ThemeModel instance");
                }
                return themeModelObj;
            }
            // As with every setter here, an assigned model skips InitializeEx, and assigning null
            // makes the next read rebuild the model.
            set { Set(() => ThemeModelObj, ref themeModelObj, value); } }

        #endregion VARIABLES
    }
}
