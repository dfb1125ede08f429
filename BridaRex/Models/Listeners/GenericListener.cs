/*
 * Receives NDK notifications and hands them to subscribers, normally on the WPF UI thread.
 * toWrappedListener builds, through the NDK proxy, a generic listener object that forwards to this
 * instance. It caches that object weakly, so the same object is reused while it is alive. Notify
 * chooses a dispatcher and either calls handlers at once or queues them. The useDispatcher flag,
 * copied from the static default at construction, decides whether any marshalling happens.
 */
using System;
using System.Collections.Generic;
using NdkCoreApiLib;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using PSCCGUIUtilsLib;
using BridaRex.Utils;
using System.Security.Permissions;

namespace BridaRex.Models.Listeners {
    [System.Security.SecurityCritical]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class GenericListener : INDKListener {
        /// <summary>
        /// Used only when no WPF Application dispatcher exists.
        /// </summary>
        public static Dispatcher defaultDispatchter = null;
        /// <summary>
        /// Read only by the parameterless constructor, so changing it does not affect listeners
        /// already created.
        /// </summary>
        public static bool useDispatcherStatic = true;

        public delegate void NotificationCallback(INDKEvent data);
        public delegate void NotificationWithObjectCallback(GenericListener obj,INDKEvent data);
        public delegate void PostNotificationCallback(GenericListener obj, INDKEvent data);
        public delegate void PreNotificationCallback(GenericListener obj);

        public event NotificationCallback NotifCallback;
        public event NotificationWithObjectCallback NotifWithObjectCallback;
        public event PreNotificationCallback PreNotifCallback;
        public event PostNotificationCallback PostNotifCallback;

        public Object ExtraData = null ;

        /// <summary>
        /// Weak, so the cached wrapper can still be collected; a dead reference makes
        /// toWrappedListener create a new one.
        /// </summary>
        private WeakReference wrappedListener = null;

        public bool useDispatcher = true;

        public GenericListener() {
            useDispatcher = useDispatcherStatic;
        }
        public GenericListener(bool _useDispatcher) {
            useDispatcher = _useDispatcher;
        }

        public INDKListener toWrappedListener() {
            if (wrappedListener != null && wrappedListener.IsAlive) {
                INDKListener piExistente = wrappedListener.Target as INDKListener;
                if (piExistente != null)
                    return piExistente;
            }

            var  _ndkProxy=NDKProxy.getInstance("BridaRex.dat", true);
            ICCGUIGenericListener  pfsccGenericListener  = _ndkProxy.getObject("PSCCGUIUTILS.GenericListener") as ICCGUIGenericListener;
            if (pfsccGenericListener != null) {
                // Points the wrapper back at this instance so its notifications reach Notify.
                pfsccGenericListener.SetListener(this);
                INDKListener pINDKListener = pfsccGenericListener as INDKListener;
                if (pINDKListener != null)
                    wrappedListener = new WeakReference(pINDKListener);
                return pINDKListener;
            }
            return null;
        }

        public void Notify(INDKEvent ndkEvent) {
            if (useDispatcher) {
                Dispatcher disp = null;
                if (Application.Current != null && Application.Current.Dispatcher != null)
                    disp = Application.Current.Dispatcher;
                else
                    disp = defaultDispatchter;

                // With no dispatcher at all, the event is dropped without any callback.
                if (disp != null) {
                    // On the dispatcher thread only NotifCallback is raised, synchronously. The
                    // Pre, WithObject and Post events fire only on the queued path.
                    if(disp.CheckAccess()) {
                        if (this.NotifCallback != null)
                            this.NotifCallback(ndkEvent);
                    }
                    else {
                        List<Object> list = new List<object>();
                        list.Add(ndkEvent);
                    
                        // Queued at ContextIdle priority, below input and rendering. Handlers run
                        // in the order Pre, WithObject, Notif, Post. An exception in one handler
                        // stops the rest and is logged instead of reaching the dispatcher.
                        disp.BeginInvoke(DispatcherPriority.ContextIdle, new Action<List<object>>((ev) => {
                            INDKEvent data = null ;
                            try { data = ev[0] as INDKEvent; }
                            catch (System.Exception e) {
                                Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Critical, "Exception getting event data. {0}" + e.ToString());
                            }
                            try {
                                if (PreNotifCallback != null) PreNotifCallback(this);
                                if (this.NotifWithObjectCallback != null)  this.NotifWithObjectCallback(this,data);
                                if (this.NotifCallback != null) this.NotifCallback(data);
                                if (PostNotifCallback != null) PostNotifCallback(this, data);
                            }
                            catch (System.Exception e) {
                                Logger.GetLogger().TraceMessage("GENERIC_AREA", Logger.LogLevel.Critical,"GenericListener -> Invoke exception {0}",e.ToString());
                            }                       
                    }), list);
                    }
                }
            }
            else
            {
                // Without the dispatcher, NotifCallback runs on the calling thread.
                if (this.NotifCallback != null)
                    this.NotifCallback(ndkEvent);
            }

        }
    }
}
