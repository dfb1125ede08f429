/*
 * Wraps one process-wide NDK application context behind a lazily initialized singleton. Initialize
 * creates the context from a fixed CLSID, loads a catalog once, then starts the UA service
 * manager, and only a successful start marks the proxy initialized on that path. Alternatively,
 * getInstanceFromManaged adopts a context that the host created, which skips both catalog loading
 * and service start. getObject then hands out named objects from whichever context was stored. The
 * finalizer stops the services only when this proxy loaded the catalog itself.
 */
using System;
using System.Reflection;


namespace BridaRex.Utils
{
    class NDKProxy
    {
        /// <summary>
        /// Created by the static initializer; every static accessor returns this one instance.
        /// </summary>
        private static NDKProxy NDKProxySingleton = new NDKProxy();//Singleton pattern

        NdkCoreApiLib.INDKApplicationContext app = null;
        bool mInitialized;
        bool mInitializedCatalog;

        /// <summary>
        /// Does its work only if Initialize loaded the catalog; a context adopted through
        /// InitializeWithApplicationContext never sets mInitializedCatalog, so its services are
        /// left running.
        /// </summary>
        ~NDKProxy()
        {
            if (mInitializedCatalog)
            {
                PSUAApiLib.IUAServiceManager servManager = getObject("UA.ServiceManager") as PSUAApiLib.IUAServiceManager;
                if (servManager != null)
                {
                    int res = COMUtils.CallMethod(() => { servManager.Stop(); });
                    if (COMUtils.FAILED(res))
                    {
                        Logger.GetLogger().TraceMessage(Logger.LOGGER_AREAS.NDK_OBJECT_AREA, Logger.LogLevel.Critical, "Error stopping services.");
                    }
                }
            }
        }

        public bool Initialized
        {
            get
            {
                return mInitialized;
            }
        }

        /// <summary>
        /// The catalog argument matters only on the first successful initialization; later calls
        /// return the already initialized instance and ignore it. With initialize false the proxy is
        /// returned as it is, initialized or not.
        /// </summary>
        public static NDKProxy getInstance(string catalog="PSUAConsole.dat", bool initialize = true)
        {
            if (initialize && !NDKProxySingleton.Initialized)
                NDKProxySingleton.Initialize(catalog);

            return NDKProxySingleton;
        }

        public bool Initialize(string catalog="PSUAConsole.dat")
        {
            // After one success, later calls return at once without touching the context or
            // restarting services.
            if (mInitialized)
            {
                return true;
            }
            try
            {
                if (app == null)
                {
                    Guid NdkApplicationCLSID = Guid.Parse("3003DE76-0439-431D-9684-881C6110504A");
                    Type xType = Type.GetTypeFromCLSID(NdkApplicationCLSID);
                    app = (NdkApiLib.NDKApplicationContext)Activator.CreateInstance(xType);
                }
                if (app != null) //Has been initialized?
                {
                    // The catalog is loaded at most once; if starting the services failed on an
                    // earlier call, a retry goes straight to the start step.
                    if (!mInitializedCatalog)
                    {
                        app.Initialize(catalog);
                        mInitializedCatalog = true;
                    }
                    //Init services (only if we initialize the application NDK)
                    if (mInitializedCatalog)
                    {
                        PSUAApiLib.IUAServiceManager servManager = getObject("UA.ServiceManager") as PSUAApiLib.IUAServiceManager;
                        // If the service manager can't be obtained, no exception is raised but
                        // mInitialized stays false, so the next getInstance call tries
                        // initialization again.
                        if (servManager != null)
                        {
                            int res = COMUtils.CallMethod(() => { servManager.Start(); });
                            if (COMUtils.FAILED(res))
                            {
                                Logger.GetLogger().TraceMessage(Logger.LOGGER_AREAS.NDK_OBJECT_AREA, Logger.LogLevel.Critical, "Error starting services.");
                                // Thrown so that the catch below logs it; the method then returns
                                // false while mInitializedCatalog stays true.
                                throw new System.Runtime.InteropServices.COMException("Error starting services", res);
                            }
                            mInitialized = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.GetLogger().TraceMessage(Logger.LOGGER_AREAS.NDK_OBJECT_AREA, Logger.LogLevel.Critical,
                    "{0} couldn't load NDK successfully due to the following reason: {1}",
                Assembly.GetExecutingAssembly().GetName().Name, ex.Message);
            }
            return mInitialized;
        }

        public bool InitializeWithApplicationContext(object appCtx)
        {
            // Replaces any stored context, with null when the object is not an NDK application
            // context; mInitialized is only ever set here, never cleared.
            app = appCtx as NdkApiLib.NDKApplicationContext;
            if (app != null)
                mInitialized = true;

            return mInitialized;
        }

        /// <summary>
        /// For objects the NDK host creates: the host's application context is taken from the
        /// managed object, and the dispatcher is the one listeners hand notifications to. A proxy
        /// already initialized is returned as it is.
        /// </summary>
        public static NDKProxy getInstanceFromManaged(object managed, System.Windows.Threading.Dispatcher dispatcher)
        {
            // The dispatcher is stored on every call with a non-null argument, whether or not
            // initialization happens afterwards.
            if (dispatcher != null)
                BridaRex.Models.Listeners.GenericListener.defaultDispatchter = dispatcher;
            if (!NDKProxySingleton.Initialized)
                NDKProxySingleton.InitializeWithApplicationContext(NDKUtils.GetApplicationContext(managed));

            return NDKProxySingleton;
        }

        //Create NDK Object
        public object getObject(string objName)
        {
            try
            {
                // If no context has been stored yet, this call throws and lands in the catch
                // below, so callers get null in either case and must check for it.
                return app.Get(objName);
            }
            catch (Exception)
            {
                Logger.GetLogger().TraceMessage(Logger.LOGGER_AREAS.NDK_OBJECT_AREA, Logger.LogLevel.Error, "Error creating: {0}", objName);
                return null;
            }
        }
    }
}
