// Stand-in for the host suite's NDK application (a host program): the application context that
// serves the objects the program asks for by name, with in-memory state. A host (an example or a
// test) creates it, fills the state it wants, registers its own COM classes by name with Register,
// and hands it to the program the way the COM host does (NDKProxy.InitializeWithApplicationContext).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NdkCoreApiLib;

namespace NdkHost
{
    [ComVisible(true)]
    public class ApplicationContext : NdkApiLib.NDKApplicationContext
    {
        private readonly Dictionary<string, Func<object>> factories = new Dictionary<string, Func<object>>(StringComparer.OrdinalIgnoreCase);

        public ApplicationContext()
        {
            Notifications = new NotificationHub();
            // Fresh objects on each request.
            Register("Ndk.StringMap", () => new NDKStringMap());
            Register("Ndk.VariantMap", () => new NDKVariantMap());
            Register("Ndk.List", () => new NDKList());
            Register("Ndk.Event", () => new NDKEvent());
            Register("Ndk.ExtendedAction", () => new NDKStringMap());
            Register("Ndk.AnalysisElement", () => new NDKStringMap());
            Register("Ndk.NotificationData", () => new NDKStringMap());
            Register("Ndk.Notification", () => new Notification(Notifications));
            // One shared object per name, holding the host's state.
            Share("Ndk.Configuration", Configuration);
            Share("Ndk.MalwareInfoService", MalwareInfo);
            Share("PSCCGUIUtils.Config", Config);
            Share("PSCCGUIUtils.Console", Console);
            Share("PSCCGUIUtils.AlertPoolManager", AlertPool);
            Share("PSCCGUIUtils.Firewall", Firewall);
            Share("PSCCGUIUtils.Wifi", Wifi);
            Share("PSCCGUIUtils.ProductInfo", ProductInfo);
            Share("PSCCGUIUtils.ConsoleNotifications", ProductDiagnosis);
            Share("PSCCGUIUtils.ExternalTools", ExternalTools);
            Share("PSCCGUIUtils.USB", Usb);
            Share("PSCCGUIUtils.Proxy", Proxy);
            Share("PSCCGUIUtils.Urls", Urls);
            Share("PSCCGUIUtils.ParentalCtrlInfo", ParentalControl);
            Share("PSCCGUIUtils.News", News);
            Share("PSCCGUIUtils.Minerva", Minerva);
            Share("PSCCGUIUtils.AdminProductsUtils", AdminProducts);
            Share("PSCCGUIUtils.AV", Av);
            Share("PSCCGUIUtils.TrackingEvents", Tracking);
            Share("PSCCGUIUtils.Antitheft", Device);
            Register("PSCCGUIUtils.GenericListener", () => new GenericListener());
            Share("UA.Config", UAConfig);
            Share("UA.ServiceManager", ServiceManager);
            Share("UA.SessionManager", SessionManager);
            Share("UA.ProductInfo", UAInfo);
            Share("UA.SystemInfo", SystemInfo);
            Share("UA.ActionManager", Actions);
            Share("UA.Service.UAAction", Actions);
            Share("UA.ServiceActions", this);
            Share("UA.ParentalControlCategories", ParentalControlCategories);
            Share("UA.PaterCtrlCategoriesSpecial", ParentalControlSpecialCategories);
        }

        public NotificationHub Notifications { get; }
        public Configuration Configuration { get; } = new Configuration();
        public MalwareInfoService MalwareInfo { get; } = new MalwareInfoService();
        public GuiConfig Config { get; } = new GuiConfig();
        public GuiConsole Console { get; } = new GuiConsole();
        public AlertPool AlertPool { get; } = new AlertPool();
        public Firewall Firewall { get; } = new Firewall();
        public Wifi Wifi { get; } = new Wifi();
        public ProductInfo ProductInfo { get; } = new ProductInfo();
        public ProductDiagnosis ProductDiagnosis { get; } = new ProductDiagnosis();
        public ExternalTools ExternalTools { get; } = new ExternalTools();
        public Usb Usb { get; } = new Usb();
        public Proxy Proxy { get; } = new Proxy();
        public Urls Urls { get; } = new Urls();
        public ParentalControl ParentalControl { get; } = new ParentalControl();
        public News News { get; } = new News();
        public Minerva Minerva { get; } = new Minerva();
        public AdminProducts AdminProducts { get; } = new AdminProducts();
        public Av Av { get; } = new Av();
        public Tracking Tracking { get; } = new Tracking();
        public Device Device { get; } = new Device();
        public UAConfig UAConfig { get; } = new UAConfig();
        public ServiceManager ServiceManager { get; } = new ServiceManager();
        public SessionManager SessionManager { get; } = new SessionManager();
        public UAInfo UAInfo { get; } = new UAInfo();
        public SystemInfo SystemInfo { get; } = new SystemInfo();
        public ActionManager Actions { get; } = new ActionManager();
        public NDKVariantMap ParentalControlCategories { get; } = new NDKVariantMap();
        public NDKVariantMap ParentalControlSpecialCategories { get; } = new NDKVariantMap();

        /// <summary>Serves name with a new object from factory on each request (a host's COM class, for example).</summary>
        public void Register(string name, Func<object> factory)
        {
            lock (factories)
                factories[name] = factory;
        }

        /// <summary>Serves name with the one object given.</summary>
        public void Share(string name, object instance)
        {
            Register(name, () => instance);
        }

        public void Initialize(string catalog) { }

        /// <summary>A name the host does not serve fails as an unregistered class does.</summary>
        public object Get(string objName)
        {
            Func<object> factory;
            lock (factories)
            {
                if (objName == null || !factories.TryGetValue(objName, out factory))
                    throw new COMException("Object not served: " + objName, unchecked((int)0x80040154));
            }
            return factory();
        }
    }
}
