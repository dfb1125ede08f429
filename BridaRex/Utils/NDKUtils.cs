/*
 * Two COM helpers for NDK data. cloneCollection makes a deep copy of an NDK list, string map or
 * variant map. It creates an empty collection of the same kind through the NDKProxy singleton,
 * refills it element by element and recurses into nested collections. GetApplicationContext
 * queries a managed COM object for the NDK application context interface; NDKProxy uses it to
 * adopt a context that the host created.
 */
using NdkApiLib;
using NdkCoreApiLib;
using PSUAApiLib;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace BridaRex.Utils
{
    public class NDKUtils
    {
        public static INDKCollection cloneCollection(INDKCollection _col)
        {
            INDKCollection cloned = null;
            try
            {
                NDKProxy ndkProxy = NDKProxy.getInstance();
                // Picks the empty target by the source's interface; for any other kind of
                // collection, cloned stays null, so elements are read but never stored and null
                // comes back.
                if (_col is INDKList)
                {
                    cloned = ndkProxy.getObject("Ndk.List") as INDKCollection;
                }
                else if (_col is INDKStringMap)
                {
                    cloned = ndkProxy.getObject("Ndk.StringMap") as INDKCollection;
                }
                else if (_col is INDKVariantMap)
                {
                    cloned = ndkProxy.getObject("Ndk.VariantMap") as INDKCollection;
                }

                IEnumerator enumerator = _col.GetEnumerator();
                if (enumerator == null)
                {
                    return null;
                }
                enumerator.Reset();
                while (enumerator.MoveNext())
                {
                    INDKPair pair = (enumerator.Current as INDKPair);
                    object key = null;
                    object value = null;
                    // Map enumerators yield key/value pairs while lists yield bare elements; a
                    // non-null key later decides whether the value goes into a map or a list.
                    if (pair != null)
                    {
                        COMUtils.CallMethod(() => { key = pair.First; });
                        COMUtils.CallMethod(() => { value = pair.Second; });
                        value = pair.Second;
                    }
                    else
                    {
                        value = enumerator.Current;
                    }

                    if (value is INDKCollection)
                    {//Depth copy
                        // Example: a list holding 1 and a string map becomes a new list holding 1
                        // and a new string map with the same entries, and maps nested inside that
                        // map are copied the same way.
                        value = cloneCollection(value as INDKCollection);
                    }


                    // A null element, or a nested collection whose clone came back null, aborts
                    // the whole copy and returns null instead of a partial clone.
                    if (value == null)
                    {
                        return null;
                    }

                    if (key != null)
                    {
                        if (cloned is INDKStringMap)
                        {
                            INDKStringMap strMap = cloned as INDKStringMap;
                            // The key is cast with as, so a non-string key reaches SetElement as
                            // null.
                            COMUtils.CallMethod(() => { strMap.SetElement(key as string, value); });
                        }
                        else if (cloned is INDKVariantMap)
                        {
                            INDKVariantMap varMap = cloned as INDKVariantMap;
                            COMUtils.CallMethod(() => { varMap.SetElement(key, value); });
                        }
                    }
                    else if (cloned is INDKList)
                    {
                        INDKList list = cloned as INDKList;
                        COMUtils.CallMethod(() => { list.Add(value); });
                    }

                }
            }
            catch (Exception ex) 
            {
                // On an exception, the partly filled clone built so far is returned, not null.
                Logger.GetLogger().TraceMessage(Logger.LOGGER_AREAS.GENERIC_AREA, Logger.LogLevel.Error, "Error cloning results: " + ex.Message);
            }
            return cloned;
        }

        public static INDKApplicationContext GetApplicationContext(object managed)
        {
            INDKApplicationContext appContext = null;
            try
            {
                // GetIUnknownForObject and QueryInterface each add a reference to the raw pointer
                // they return, so both pointers are released below once the runtime wrapper has
                // been obtained.
                IntPtr ptrPropertyBag = Marshal.GetIUnknownForObject(managed);

                if (ptrPropertyBag != IntPtr.Zero)
                {
                    Guid guid = typeof(INDKApplicationContext).GUID;
                    IntPtr ptrObject = IntPtr.Zero;
                    // If the object doesn't implement the interface, ptrObject stays zero and null
                    // is returned; any exception is swallowed with the same result.
                    Marshal.QueryInterface(ptrPropertyBag, ref guid, out ptrObject);

                    if (ptrObject != IntPtr.Zero)
                    {
                        appContext = Marshal.GetObjectForIUnknown(ptrObject) as INDKApplicationContext;
                        Marshal.Release(ptrObject);
                    }
                    Marshal.Release(ptrPropertyBag);
                }
            }
            catch 
            {
            }
            return appContext;
        }
    }
}
