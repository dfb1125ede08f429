namespace BridaRex.Utils
{
	using BridaRex.Models;
	using BridaRex.Models.Globals;
    using System.Linq.Expressions;

    /// <summary>
    /// Single shared holder of the application's model objects. Each model is created the first
    /// time its property is read, initialized right away, and kept in a static field, so every
    /// reader gets the same object until a setter replaces it.
    /// </summary>
    public class GlobalDataModel : ModelBase
    {
        /// <summary>
        /// Private, so the Instance getter is the only way to obtain an object. Registering with
        /// the default messenger here ties the close-application broadcast to this object from the
        /// moment it is first created, with GlobalAction as the handler.
        /// </summary>
        private GlobalDataModel()
        {
            //MESSAGE REGISTRATION
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<MessengerTokens.GlobalActionMessage>(this, GlobalAction);

            //END OF MESSAGE REGISTRATION
        }

        /// <summary>
        /// Messenger callback for every GlobalActionMessage broadcast. Only the eCloseApplication
        /// action has an effect: it tears down the models through FinalizeEx. Any other action
        /// value falls through and is ignored.
        /// </summary>
        private void GlobalAction(MessengerTokens.GlobalActionMessage obj)
        {
            if(obj.action == MessengerTokens.GlobalActionMessage.TAction.eCloseApplication)
            {
                FinalizeEx();
            }

            return;
        }

        /// <summary>
        /// Backing store for the singleton. It stays null until Instance is first read.
        /// </summary>
        private static GlobalDataModel instance = null;

        /// <summary>
        /// Lazily builds the single GlobalDataModel. Construction comes first, which also registers
        /// for messages, and InitializeEx follows. A verbose trace surrounds each step, so a stall
        /// during startup can be placed between them.
        /// </summary>
        public static GlobalDataModel Instance
        {
            get
            {
                if (instance == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "Before create GlobalDataModel instance");
                    
                    // The field is assigned before InitializeEx runs. Any code reached from
                    // InitializeEx that reads Instance again therefore receives this same object
                    // and does not enter the null branch a second time.
                    instance = new GlobalDataModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After constructor GlobalDataModel instance");

                    // InitializeEx is called only on this creation path. Later reads of Instance
                    // return the cached object without running it again.
                    instance.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After InitializeEx GlobalDataModel instance");
                }
                return instance;
            }
        }

        /// <summary>
        /// Left empty because no model is created here. Each model is built on first access of its
        /// own property, so starting the singleton costs nothing beyond the messenger registration.
        /// </summary>
        public override void InitializeEx()
        {
            //no implementation
            return;
        }
        /// <summary>
        /// Called from GlobalAction when the application closes. Each model listed below is handed
        /// to its own FinalizeEx in turn: language, translation, screen, white mark, images,
        /// product info, service health, home panels, then license.
        /// </summary>
        public override void FinalizeEx()
        {
            // Reading the static fields instead of the properties matters here. A property getter
            // would create and initialize a model that was never used, only for it to be
            // finalized. The null checks skip those untouched models. The fields are not reset
            // afterwards, so later reads return the finalized objects.
            if (langModelObj != null)
                langModelObj.FinalizeEx();

            if (translateModelObj != null)
                translateModelObj.FinalizeEx();

            if (screenModelObj != null)
                screenModelObj.FinalizeEx();

            if (whiteMarkModelObj != null)
                whiteMarkModelObj.FinalizeEx();

            if (imageResourcesObj != null)
                imageResourcesObj.FinalizeEx();

            if (productInfoModelObj != null)
                productInfoModelObj.FinalizeEx();

            if (serviceHelathModelObj != null)
                serviceHelathModelObj.FinalizeEx();

            if (homePanelsModelObj != null)
                homePanelsModelObj.FinalizeEx();

            if (licenseModelObj != null)
                licenseModelObj.FinalizeEx();
        }

        /// <summary>
        /// Static backing field shared by the class. Because the constructor is private, only the
        /// Instance object reaches it through this property.
        /// </summary>
        private static WhiteMarkModel whiteMarkModelObj = null;
        /// <summary>
        /// Each model property below follows the same pattern. A null field triggers construction,
        /// then InitializeEx, with traces before and after. The result is cached and returned on
        /// every later read.
        /// </summary>
        public WhiteMarkModel WhiteMarkData
        {
            get
            {
                if (whiteMarkModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "Before create WhiteMarkModel instance");
                    
                    // The new object is stored in the field before it is initialized, so its
                    // InitializeEx can already read WhiteMarkData and get this same object back.
                    whiteMarkModelObj = new WhiteMarkModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After constructor WhiteMarkModel instance");

                    // Because InitializeEx runs after the field is assigned, a reentrant read from
                    // inside it does not construct a second white mark model.
                    whiteMarkModelObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After InitializeEx WhiteMarkModel instance");
                }
                return whiteMarkModelObj;
            }
            // The setter stores the value as given and does not call InitializeEx. An object
            // assigned here must therefore already be initialized, because the getter will skip
            // initialization once the field is not null. Assigning null makes the next read build
            // and initialize a fresh model.
            set
            {
                // The lambda gives Set the property name without a string literal. Passing the
                // static field by ref lets Set write it directly.
                Set(() => WhiteMarkData, ref whiteMarkModelObj, value);
            }
        }

        /// <summary>
        /// Screen model, created and initialized on the first read of ScreenData in the same way as
        /// the white mark model.
        /// </summary>
        private static ScreenModel screenModelObj = null;
        public ScreenModel ScreenData
        {
            get
            {
                if (screenModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "Before create ScreenModel instance");

                    screenModelObj = new ScreenModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After constructor ScreenModel instance");

                    // Initialization follows assignment here too, so a read of ScreenData during
                    // InitializeEx returns the object being set up.
                    screenModelObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After InitializeEx ScreenModel instance");
                }
                return screenModelObj;
            }
            set
            {
                Set(() => ScreenData, ref screenModelObj, value);
            }
        }

        /// <summary>
        /// Translation model, built on the first read of TranslateData. FinalizeEx releases it
        /// right after the language model.
        /// </summary>
        private static TranslateStringsModel translateModelObj = null;
        public TranslateStringsModel TranslateData
        {
            get
            {
                if (translateModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "Before create TranslateStringsModel instance");

                    translateModelObj = new TranslateStringsModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After constructor TranslateStringsModel instance");

                    translateModelObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After InitializeEx TranslateStringsModel instance");
                }
                return translateModelObj;
            }
            set
            {
                Set(() => TranslateData, ref translateModelObj, value);
            }
        }

        /// <summary>
        /// Language model, built on the first read of LangData. It is the first model that
        /// FinalizeEx handles.
        /// </summary>
        private static LangModel langModelObj = null;
        public LangModel LangData
        {
            get
            {
                if (langModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "Before create LangModel instance");
                    langModelObj = new LangModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After constructor LangModel instance");
                    langModelObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After InitializeEx LangModel instance");
                }
                return langModelObj;
            }
            set
            {
                // Replacing the language model through this setter does not finalize the previous
                // object; it is simply no longer held in the field.
                Set(() => LangData, ref langModelObj, value);
            }
        }

        /// <summary>
        /// Image resources model, built and initialized on the first read of ImagesResource and
        /// finalized with the other models on close.
        /// </summary>
        private static ImagesResourceModel imageResourcesObj = null;
        public ImagesResourceModel ImagesResource
        {
            get
            {
                if (imageResourcesObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "Before create ImagesResourceModel instance");
                    imageResourcesObj = new ImagesResourceModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After constructor ImagesResourceModel instance");
                    imageResourcesObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After InitializeEx ImagesResourceModel instance");
                }
                return imageResourcesObj;
            }
            set
            {
                Set(() => ImagesResource, ref imageResourcesObj, value);
            }
        }

        /// <summary>
        /// Product info model, built on the first read of ProductInfoData. A value assigned through
        /// the setter is kept without re-initialization.
        /// </summary>
        private static ProductInfoModel productInfoModelObj = null;
        public ProductInfoModel ProductInfoData
        {
            get
            {
                if (productInfoModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "Before create ProductInfoModel instance");
                    productInfoModelObj = new ProductInfoModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After constructor ProductInfoModel instance");
                    productInfoModelObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After InitializeEx ProductInfoModel instance");
                }
                return productInfoModelObj;
            }
            set
            {
                Set(() => ProductInfoData, ref productInfoModelObj, value);
            }
        }

        /// <summary>
        /// Service health model. Both this property and FinalizeEx use the field name exactly as
        /// spelled here.
        /// </summary>
        private static ServicesHealthModel serviceHelathModelObj = null;
        public ServicesHealthModel ServiceHealthData
        {
            get
            {
                if (serviceHelathModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "Before create ServicesHealthModel instance");
                    serviceHelathModelObj = new ServicesHealthModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After constructor ServicesHealthModel instance");
                    serviceHelathModelObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After InitializeEx ServicesHealthModel instance");
                }
                return serviceHelathModelObj;
            }
            set
            {
                Set(() => ServiceHealthData, ref serviceHelathModelObj, value);
            }
        }

        /// <summary>
        /// Home panels model, built on the first read of HomePanelsData. FinalizeEx handles it just
        /// before the license model.
        /// </summary>
        private static HomePanelsModel homePanelsModelObj = null;
        public HomePanelsModel HomePanelsData
        {
            get
            {
                if (homePanelsModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "Before create WhiteMarkModel instance");

                    homePanelsModelObj = new HomePanelsModel();

                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After constructor WhiteMarkModel instance");

                    homePanelsModelObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After InitializeEx WhiteMarkModel instance");
                }
                return homePanelsModelObj;
            }
            set
            {
                Set(() => HomePanelsData, ref homePanelsModelObj, value);
            }
        }

        /// <summary>
        /// License model, built on the first read of LicenseData. It is the last model in the
        /// FinalizeEx order.
        /// </summary>
        private static LicenseModel licenseModelObj = null;
        public LicenseModel LicenseData
        {
            get
            {
                if (licenseModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "Before create LicenseModel instance");
                    licenseModelObj = new LicenseModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After constructor LicenseModel instance");
                    licenseModelObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After InitializeEx LicenseModel instance");
                }
                return licenseModelObj;
            }
            set
            {
                Set(() => LicenseData, ref licenseModelObj, value);
            }
        }

        /// <summary>
        /// Performance model, created and initialized on the first read of PerformanceObj. The
        /// property shares its name with the type-like suffix, and Set receives that name through
        /// the lambda.
        /// </summary>
        private static PerformanceModel performanceObj = null;
        public PerformanceModel PerformanceObj
        {
            get
            {
                if (performanceObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "Before create PerformanceModel instance");
                    performanceObj = new PerformanceModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After constructor PerformanceModel instance");
                    performanceObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After InitializeEx PerformanceModel instance");
                }
                return performanceObj;
            }
            set
            {
                Set(() => PerformanceObj, ref performanceObj, value);
            }
        }

        /// <summary>
        /// System properties model, cached in its own static field. It is built and initialized the
        /// first time SystemPropertiesObj is read.
        /// </summary>
        private static SystemPropertiesModel systemPropertiesObj = null;
        public SystemPropertiesModel SystemPropertiesObj
        {
            get
            {
                if (systemPropertiesObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "Before create PerformanceModel instance");
                    systemPropertiesObj = new SystemPropertiesModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After constructor PerformanceModel instance");
                    systemPropertiesObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After InitializeEx PerformanceModel instance");
                }
                return systemPropertiesObj;
            }
            set
            {
                Set(() => SystemPropertiesObj, ref systemPropertiesObj, value);
            }
        }

        /// <summary>
        /// News model, created and initialized on the first read of NewsModelObj and held for every
        /// later reader.
        /// </summary>
        private static NewsModel newsModelObj = null;
        public NewsModel NewsModelObj
        {
            get
            {
                if (newsModelObj == null)
                {
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "Before create NewsModel instance");
                    newsModelObj = new NewsModel();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After constructor NewsModel instance");
                    newsModelObj.InitializeEx();
                    Logger.GetLogger().TraceMessage("GLOBAL_MODEL_DATA",
                        Logger.LogLevel.Verbose, "After InitializeEx NewsModel instance");
                }
                return newsModelObj;
            }
            set
            {
                // As with the other setters, the stored object is not initialized again. Assigning
                // null resets the field, so the next read of NewsModelObj builds and initializes a
                // new model.
                Set(() => NewsModelObj, ref newsModelObj, value);
            }
        }

    }
}
