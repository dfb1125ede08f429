/*
 * Exposes OAuth2 login and token refresh to COM clients. Parameters arrive in an NDK string map,
 * and the answer is another string map, either returned directly or wrapped in an event sent to a
 * listener. Each public entry first calls InitializeWebServerClient, which initialises the NDK
 * proxy, reads client credentials and endpoint paths from NDK configuration and builds the shared
 * WebServerClient; a non-zero result makes the entry report ERROR_CLIENT_GENERIC instead.
 * LoginInternal and RefreshTokenInternal do the token requests, writing an error code into the
 * output map whenever it could be created. The async variants run those same methods on a
 * thread-pool task and pass the resulting map to the listener.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Http;
using DotNetOpenAuth.OAuth2;
using Newtonsoft.Json;
using System.Threading.Tasks;
using PSUAApiLib;
using PSCCGUIUtilsLib;
using BridaRex.Utils;
using NdkCoreApiLib;
using ConsoleCommonWpfLib.Utils;

namespace VELROBEX
{
    /// <summary>
    /// The COM attributes register this class under a fixed ProgId and GUID and generate a dual
    /// class interface, so COM clients can create it and call Login, RefreshToken and the async
    /// variants by name.
    /// </summary>
    [ComVisible(true)]
    [ProgId("VELROBEX.Authorization")]
    [Guid("D9EFBDA9-D650-4193-8DEC-BA6E18C16CC1")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComSourceInterfaces(typeof(PSCCGUIUtilsLib.IAuthorization), typeof(IUAService))]
    public class Authorization : PSCCGUIUtilsLib.IAuthorization, IUAService
    {
        /// <summary>
        /// Per-instance flag set only after a WebServerClient has been built with a non-empty
        /// client id and secret; once true, configuration is not read again for this instance.
        /// </summary>
        private Boolean _initialize = false;

        /// <summary>
        /// Static, so all instances share one client; any instance whose own _initialize is still
        /// false builds a new client and replaces the shared one.
        /// </summary>
        private static DotNetOpenAuth.OAuth2.WebServerClient _webServerClient;

        /// <summary>
        /// Each instance has its own proxy, initialised lazily with this object's application
        /// context on the first call to InitializeWebServerClient.
        /// </summary>
        private NDKProxy ndk = new NDKProxy();

        public Authorization()
        {
        }

        /// <summary>
        /// Synchronous login: returns the output map from LoginInternal, or an error map whose code
        /// is ERROR_CLIENT_GENERIC when initialisation fails or anything throws, with the exception
        /// text as error info.
        /// </summary>
        public Object Login(Object loginParams)
        {
            Object output = null;
            try
            {
                if (InitializeWebServerClient() == 0)
                {
                    // A loginParams value that is not an INDKStringMap becomes null here, and
                    // LoginInternal then answers with ERROR_INVALID_DATA.
                    output = LoginInternal(loginParams as INDKStringMap);
                }
                else
                {
                    Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "Error with initialization. Not call to Login");
                    output = getResultMapData((int)ConsoleCommonWpfLib.Utils.AuthorizationManager.ERRORS.ERROR_CLIENT_GENERIC, "Error with initialization. Not call to Login");
                }
            }
            catch (Exception e)
            {
                // The full exception text, including its stack trace, goes both to the log and to
                // the error-info entry of the returned map.
                string errorExtendString = string.Format("Exception int Login(). Exception: {0}", e.ToString());
                Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, errorExtendString);
                output = getResultMapData((int)ConsoleCommonWpfLib.Utils.AuthorizationManager.ERRORS.ERROR_CLIENT_GENERIC, errorExtendString);
            }
            return output;
        }

        /// <summary>
        /// Returns as soon as the background task has been started, so the outcome reaches the
        /// caller only through pListener.Notify. A null listener throws before any initialisation
        /// is attempted.
        /// </summary>
        public void LoginAsync(Object loginParams, INDKListener pListener)
        {
            if (pListener == null)
            {
                // Rejecting a null listener up front matters because every result of this method,
                // success or failure, is delivered only through the listener.
                throw new ArgumentException("Listener null or empty in LoginAsync", "pListener");
            }
            try
            {
                if (InitializeWebServerClient() == 0)
                {
                    LoginAsyncInternal(loginParams as INDKStringMap, pListener);
                }
                else
                {
                    Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "Error with initialization. Not call to LoginAsync");
                    INDKEvent evtData = getResultData((int)AuthorizationManager.ERRORS.ERROR_CLIENT_GENERIC, "Error with initialization. Not call to LoginAsync");
                    pListener.Notify(evtData);
                }
            }
            catch (Exception e)
            {
                string errorExtendString = string.Format("Exception int LoginAsync(). Exception: {0}", e.ToString());
                Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, errorExtendString);
                INDKEvent evtData = getResultData((int)AuthorizationManager.ERRORS.ERROR_CLIENT_GENERIC, errorExtendString);
                pListener.Notify(evtData);
            }
        }

        /// <summary>
        /// Synchronous counterpart of RefreshTokenAsync, with the same error mapping as Login:
        /// initialisation failures and exceptions both become ERROR_CLIENT_GENERIC in the returned
        /// map.
        /// </summary>
        public Object RefreshToken(Object loginParams)
        {
            Object output = null;
            try
            {
                if (InitializeWebServerClient() == 0)
                {
                    output = RefreshTokenInternal(loginParams as INDKStringMap);
                }
                else
                {
                    Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "Error with initialization. Not call to RefreshToken");
                    output = getResultMapData((int)AuthorizationManager.ERRORS.ERROR_CLIENT_GENERIC, "Error with initialization. Not call to RefreshToken");
                }
            }
            catch (Exception e)
            {
                string errorExtendString = string.Format("Exception int RefreshToken(). Exception: {0}", e.ToString());
                Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, errorExtendString);
                output = getResultMapData((int)AuthorizationManager.ERRORS.ERROR_CLIENT_GENERIC, errorExtendString);
            }
            return output;
        }

        /// <summary>
        /// Unlike LoginAsync, there is no try block here, so an exception thrown while initialising
        /// reaches the COM caller instead of the listener. Only a failed initialisation, shown by a
        /// non-zero return, is reported through the listener.
        /// </summary>
        public void RefreshTokenAsync(Object loginParams, INDKListener pListener)
        {
            if (pListener != null)
            {
                if (InitializeWebServerClient() == 0)
                {
                    RefreshTokenInternalAsync(loginParams as INDKStringMap, pListener);
                }
                else
                {
                    Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "Error with initialization. Not call to RefreshTokenAsync");
                    INDKEvent evtData = getResultData((int)AuthorizationManager.ERRORS.ERROR_CLIENT_GENERIC, "Error with initialization. Not call to RefreshTokenAsync");
                    pListener.Notify(evtData);
                }
            }
            else
            {
                throw new ArgumentException("Listener null or empty in RefreshTokenAsync", "pListener");
            }
        }

        #region INTERNAL FUNCTIONS
        /// <summary>
        /// Being async void, this method returns to LoginAsync at the first await. Exceptions
        /// thrown inside the task, for example a missing scope list in LoginInternal, resurface at
        /// the await and are caught below.
        /// </summary>
        private async void LoginAsyncInternal(INDKStringMap loginParams, INDKListener pListener)
        {
            if (pListener != null)
            {
                try
                {
                    await Task.Run(() =>
                    {
                        // Runs on a thread-pool thread, so the NDK map, event and listener are
                        // used from a thread other than the one that called LoginAsync.
                        INDKStringMap ptrOuputDataMap = LoginInternal(loginParams);
                        INDKEvent evtData;
                        evtData = ndk.getObject("Ndk.Event") as INDKEvent;
                        // If the output map could not be created, the event is still sent, just
                        // without data; if the event itself could not be created, Notify receives
                        // null.
                        if (evtData != null && ptrOuputDataMap != null)
                        {
                            evtData.SetEventData(ptrOuputDataMap);
                        }
                        if (pListener != null)
                        {
                            pListener.Notify(evtData);
                        }
                        return;
                    });

                }
                catch (Exception e)
                {
                    // Failures inside the task are reported as ERROR_GENERIC, while the
                    // synchronous Login reports thrown exceptions as ERROR_CLIENT_GENERIC.
                    Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "Error getting token. {0}", e.ToString());
                    INDKEvent evtData = getResultData((int)AuthorizationManager.ERRORS.ERROR_GENERIC, string.Format("Exception in async task: {0}", e.ToString()));
                    if (pListener != null)
                    {
                        pListener.Notify(evtData);
                    }
                }
            }
            else
            {
                throw new ArgumentException("Listener null or empty in LoginAsyncInternal", "pListener");
            }
        }
        /// <summary>
        /// Builds a fresh output map and reads email, password and a scope list from the input map.
        /// It chooses the OAuth2 password grant when both email and password are non-empty, and the
        /// client-credentials grant otherwise. The map always starts at ERROR_NONE, and each
        /// failure branch overwrites that code and adds error info.
        /// </summary>
        private INDKStringMap LoginInternal(INDKStringMap loginParams)
        {
            INDKStringMap outputDataMap = ndk.getObject("Ndk.StringMap") as INDKStringMap;
            INDKStringMap ptrInputDataMap = loginParams;
            if ((ptrInputDataMap != null) && (outputDataMap != null))
            {
                // Setting ERROR_NONE first ensures the error key is present even on success; every
                // failure path below overwrites it.
                COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR, AuthorizationManager.ERRORS.ERROR_NONE); }, false);
                string email = "";
                string pass = "";
                INDKList ptrListScopes = null;
                List<string> scopes = new List<string>();
                COMUtils.CallMethod(() => { email = ptrInputDataMap.GetElement(AuthorizationManager.INPUT_MAP_KEY_LOGIN_EMAIL) as string; }, false);
                COMUtils.CallMethod(() => { pass = ptrInputDataMap.GetElement(AuthorizationManager.INPUT_MAP_KEY_LOGIN_PASS) as string; }, false);
                COMUtils.CallMethod(() => { ptrListScopes = ptrInputDataMap.GetElement(AuthorizationManager.INPUT_MAP_KEY_LOGIN_LIST_SCOPES) as INDKList; }, false);
                // A missing or wrongly typed scope list leaves ptrListScopes null, and reading
                // Count then throws. Login's catch or LoginAsyncInternal's catch turns that into
                // an error result.
                int totalScopes = ptrListScopes.Count;
                for (int i = 0; i < totalScopes; i++)
                {
                    string scopeName = "";
                    COMUtils.CallMethod(() => { scopeName = ptrListScopes.GetAt(i) as string; }, false);
                    // Null and empty scope names are dropped, so a list holding only empty strings
                    // ends in the invalid-input branch below.
                    if ((scopeName != null) && (scopeName.Length > 0))
                    {
                        scopes.Add(scopeName);
                    }
                }
                if (scopes.Count > 0)
                {
                    // Sorting fixes the order of the scopes sent to the server and of the names
                    // joined into the tracker label further down.
                    scopes.Sort();
                    try
                    {
                        DotNetOpenAuth.OAuth2.IAuthorizationState result = null;

                        // Both email and password must be non-empty to use the password grant; if
                        // either is missing, the request uses only the client's own credentials.
                        if ((email != null) && (email.Length > 0) && (pass != null) && (pass.Length > 0))
                        {
                            Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_DEBUG, "Use Oauth2 method ExchangeUserCredentialForToken()");
                            result = _webServerClient.ExchangeUserCredentialForToken(email, pass, scopes);
                        }
                        else
                        {
                            Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_DEBUG, "Use Oauth2 method GetClientAccessToken()");
                            result = _webServerClient.GetClientAccessToken(scopes);
                        }
                        // A server reply without a refresh token stores a null value under the
                        // refresh key; the map is not checked before the caller reads it.
                        COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_LOGIN_TOKEN, result.AccessToken); }, false);
                        COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_LOGIN_REFRESH_TOKEN, result.RefreshToken); }, false);
                        if (result.AccessTokenExpirationUtc.HasValue)
                        {
                            // Expiration is written as seconds since 1970-01-01, for example an
                            // expiry of 1970-01-02 00:00 UTC gives 86400. The key is absent when
                            // the server gave no expiry.
                            COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_LOGIN_EXPIRATION_DATE, (result.AccessTokenExpirationUtc.Value.Subtract(new DateTime(1970, 1, 1)).TotalSeconds)); }, false);
                        }

                        
                        // Builds a tracker label from the sorted scopes joined by ";", dropping a
                        // trailing numeric part after the last dot. Sorted scopes "a", "b.2",
                        // "c.x" give "a;b;c.x": "2" parses as an integer and is cut, while "x"
                        // does not, so "c.x" stays whole.
                        string method = "";
                        foreach (string sc in scopes)
                        {
                            int position = sc.LastIndexOf(".");
                            string sub = "";
                            if (position >= 0 && sc.Length > position)
                            {
                                string subs = sc.Substring(position + 1);
                                int out_val = 0;
                                // Only a suffix that Int32.TryParse accepts is stripped. For ".5"
                                // the remaining part is empty and is skipped by the length check
                                // below, while "a." keeps its dot because an empty suffix does not
                                // parse.
                                if (Int32.TryParse(subs, out out_val))
                                {
                                    sub = sc.Substring(0, position);
                                }
                                else
                                {
                                    sub = sc;
                                }
                            }
                            else
                            {
                                sub = sc;
                            }
                            
                            if (sub.Length > 0)
                            {
                                if (method.Length == 0)
                                {
                                    method += sub;
                                }
                                else
                                {
                                    method = method + ";" + sub;
                                }
                            }
                        }
                        GoogleTracker.trackEvent((GlobalDataModel.Instance.ProductInfoData.ProductProperties)["AnalyticsPASProperty"] as string, GoogleTracker.EVENT_CATEGORY_PAS_LOGIN, GoogleTracker.EVENT_ACTION_PAS_OK, method);
                    }
                    catch (Exception e)
                    {
                        // The exception is caught here, so the token request's failure is returned
                        // as ERROR_GENERIC in the map rather than propagating to Login.
                        Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "Error calling to ExchangeUserCredentialForToken: Exception {0}", e.ToString());
                        COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR, AuthorizationManager.ERRORS.ERROR_GENERIC); }, false);
                        COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR_INFO, e.ToString()); }, false);

                        // Only a WebException held as the inner exception is inspected. When it
                        // carries an HTTP response, the tracker label includes the web status;
                        // otherwise it includes the exception's HResult.
                        WebException webException = e.InnerException as WebException;
                        if (webException != null && webException.Response is HttpWebResponse)
                        {
                            GoogleTracker.trackEvent((GlobalDataModel.Instance.ProductInfoData.ProductProperties)["AnalyticsPASProperty"] as string, GoogleTracker.EVENT_CATEGORY_PAS_LOGIN, GoogleTracker.EVENT_ACTION_PAS_ERROR, GoogleTracker.EVENT_ACTION_PAS_HTTP_ERROR + webException.Status.ToString());
                        }
                        else
                        {
                            GoogleTracker.trackEvent((GlobalDataModel.Instance.ProductInfoData.ProductProperties)["AnalyticsPASProperty"] as string, GoogleTracker.EVENT_CATEGORY_PAS_LOGIN, GoogleTracker.EVENT_ACTION_PAS_ERROR, GoogleTracker.EVENT_ACTION_PAS_EXCEPTION + e.HResult);
                        }
                    }
                }
                else
                {
                    // Reached when no usable scope remains, whatever the email and password. The
                    // password is printed as "****" when present and as its own empty or null
                    // value otherwise.
                    string errorString = string.Format("Invalid input data. Email {0} Pass{1} Scopes {2}", email, string.IsNullOrEmpty(pass) ? pass : "****", scopes.ToString());
                    Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "{0}", errorString);
                    COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR, AuthorizationManager.ERRORS.ERROR_INVALID_DATA); }, false);
                    COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR_INFO, errorString); }, false);
                    GoogleTracker.trackEvent((GlobalDataModel.Instance.ProductInfoData.ProductProperties)["AnalyticsPASProperty"] as string, GoogleTracker.EVENT_CATEGORY_PAS_LOGIN, GoogleTracker.EVENT_ACTION_PAS_ERROR, GoogleTracker.EVENT_ACTION_PAS_REFRESH_INVALID_SCOPES);
                }
            }
            else
            {
                // Reached when the input is not a string map or no output map could be created. In
                // the second case the caller receives null, with nothing written.
                Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "Error input data. Map not valid");
                if (outputDataMap != null)
                {
                    COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR, AuthorizationManager.ERRORS.ERROR_INVALID_DATA); }, false);
                    COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR_INFO, "Error input data. Map not valid"); }, false);
                }
            }
            return outputDataMap;
        }
        /// <summary>
        /// An exception here is logged and turned into an ERROR_GENERIC event for the listener.
        /// </summary>
        private async void RefreshTokenInternalAsync(INDKStringMap loginParams, INDKListener pListener)
        {
            try
            {
                // Same pattern as LoginAsyncInternal: the refresh runs on a thread-pool task, and
                // its output map is sent to the listener even when that map is null.
                await Task.Run(() =>
                {

                    INDKStringMap output = RefreshTokenInternal(loginParams);
                    INDKEvent evtData;
                    evtData = ndk.getObject("Ndk.Event") as INDKEvent;
                    if (evtData != null)
                    {
                        evtData.SetEventData(output);
                    }
                    if (pListener != null)
                    {
                        pListener.Notify(evtData);
                    }
                    return;
                });


            }
            catch (Exception e)
            {
                Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "Error getting token. {0}", e.ToString());
                INDKEvent evtData = getResultData((int)AuthorizationManager.ERRORS.ERROR_GENERIC, string.Format("Exception in async task: {0}", e.ToString()));
                if (pListener != null)
                {
                    pListener.Notify(evtData);
                }
            }
        }
        /// <summary>
        /// Only the refresh token is required; the access token is passed along as given and may be
        /// empty.
        /// </summary>
        private INDKStringMap RefreshTokenInternal(INDKStringMap loginParams)
        {
            INDKStringMap outputDataMap = ndk.getObject("Ndk.StringMap") as INDKStringMap;
            INDKStringMap ptrInputDataMap = loginParams;
            if ((ptrInputDataMap != null) && (outputDataMap != null))
            {
                COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR, AuthorizationManager.ERRORS.ERROR_NONE); }, false);
                string token = "";
                string refreshToken = "";
                COMUtils.CallMethod(() => { token = ptrInputDataMap.GetElement(AuthorizationManager.INPUT_MAP_KEY_REFRESH_NORMAL_TOKEN) as string; }, false);
                COMUtils.CallMethod(() => { refreshToken = ptrInputDataMap.GetElement(AuthorizationManager.INPUT_MAP_KEY_REFRESH_ALTERNATE_TOKEN) as string; }, false);

                // Tokens are logged only as "<empty>" or "<hidden>", so their values never reach
                // the log.
                Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "RefreshAuthorization input data. Token:{0} RefreshToken:{1}", string.IsNullOrEmpty(token) ? "<empty>" : "<hidden>", string.IsNullOrEmpty(refreshToken) ? "<empty>" : "<hidden>");
                if ((refreshToken != null) && (refreshToken.Length > 0))
                {
                    // The state object is filled in place by RefreshAuthorization, so the new
                    // tokens and expiry are read back from it below.
                    DotNetOpenAuth.OAuth2.AuthorizationState state = new DotNetOpenAuth.OAuth2.AuthorizationState();
                    state.AccessToken = token;
                    state.RefreshToken = refreshToken;

                    try
                    {
                        // A false result is reported as ERROR_BAD_REQUEST with the text that the
                        // tokens still had useful life, yet it is tracked under the OK action with
                        // a separate label.
                        if (_webServerClient.RefreshAuthorization(state, null))
                        {
                            COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_REFRESH_NORMAL_TOKEN, state.AccessToken); }, false);
                            COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_REFRESH_ALTERNATE_TOKEN, state.RefreshToken); }, false);
                            // As in login, the expiry is converted to seconds since 1970-01-01.
                            COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_REFRESH_EXPIRATION_DATE, (state.AccessTokenExpirationUtc.Value.Subtract(new DateTime(1970, 1, 1)).TotalSeconds)); }, false);
                            GoogleTracker.trackEvent((GlobalDataModel.Instance.ProductInfoData.ProductProperties)["AnalyticsPASProperty"] as string, GoogleTracker.EVENT_CATEGORY_PAS_REFRESH, GoogleTracker.EVENT_ACTION_PAS_OK);
                        }
                        else
                        {
                            Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "Return the same tokens. The tokens still had useful life remaining.");
                            COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR, AuthorizationManager.ERRORS.ERROR_BAD_REQUEST); }, false);
                            COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR_INFO, "The tokens still had useful life remaining."); }, false);
                            GoogleTracker.trackEvent((GlobalDataModel.Instance.ProductInfoData.ProductProperties)["AnalyticsPASProperty"] as string, GoogleTracker.EVENT_CATEGORY_PAS_REFRESH, GoogleTracker.EVENT_ACTION_PAS_OK, GoogleTracker.EVENT_ACTION_PAS_REFRESH_TOKEN_LIFE_REMAINING);
                        }
                    }
                    catch (Exception e)
                    {
                        // Only a WebException held as the inner exception counts as a connection
                        // problem and maps to ERROR_BAD_URI; any other exception maps to
                        // ERROR_GENERIC with the full exception text.
                        WebException webException = e.InnerException as WebException;
                        if (webException != null)
                        {
                            Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "Error calling to RefreshAuthorization. Web exception: {0}", webException.ToString());
                            COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR, AuthorizationManager.ERRORS.ERROR_BAD_URI); }, false);
                            COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR_INFO, string.Format("Exception connecting with server: {0}", webException.Status)); }, false);
                            if (webException.Response is HttpWebResponse)
                            {
                                // When the server answered, its HTTP status is stored as an
                                // integer under the extended-info key, for example 401 for
                                // Unauthorized.
                                COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR_INFO_EXTEND, Convert.ToInt32(((HttpWebResponse)webException.Response).StatusCode)); }, false);
                            }
                        }
                        else
                        {
                            Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "Error calling to RefreshAuthorization. Exception: {0}", e.ToString());
                            COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR, AuthorizationManager.ERRORS.ERROR_GENERIC); }, false);
                            COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR_INFO, string.Format("Exception connecting with server: {0}", e.ToString())); }, false);
                        }
                        if (webException != null && webException.Response is HttpWebResponse)
                        {
                            GoogleTracker.trackEvent((GlobalDataModel.Instance.ProductInfoData.ProductProperties)["AnalyticsPASProperty"] as string, GoogleTracker.EVENT_CATEGORY_PAS_REFRESH, GoogleTracker.EVENT_ACTION_PAS_ERROR, GoogleTracker.EVENT_ACTION_PAS_HTTP_ERROR + webException.Status.ToString());
                        }
                        else
                        {
                            GoogleTracker.trackEvent((GlobalDataModel.Instance.ProductInfoData.ProductProperties)["AnalyticsPASProperty"] as string, GoogleTracker.EVENT_CATEGORY_PAS_REFRESH, GoogleTracker.EVENT_ACTION_PAS_ERROR, GoogleTracker.EVENT_ACTION_PAS_EXCEPTION + Convert.ToString(e.HResult));
                        }
                    }
                }
                else
                {
                    // An empty or missing refresh token is rejected without contacting the server.
                    Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "Invalid input data. RefreshToken:{0}", string.IsNullOrEmpty(refreshToken) ? "<empty>" : "<hidden>");
                    COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR, AuthorizationManager.ERRORS.ERROR_INVALID_DATA); }, false);
                    COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR_INFO, "The refresh token is invalid"); }, false);
                    GoogleTracker.trackEvent((GlobalDataModel.Instance.ProductInfoData.ProductProperties)["AnalyticsPASProperty"] as string, GoogleTracker.EVENT_CATEGORY_PAS_REFRESH, GoogleTracker.EVENT_ACTION_PAS_ERROR, GoogleTracker.EVENT_ACTION_PAS_REFRESH_INVALID_TOKEN);
                }
            }
            else
            {
                Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "Error input data. Map not valid");
                if (outputDataMap != null)
                {
                    COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR, AuthorizationManager.ERRORS.ERROR_INVALID_DATA); }, false);
                    COMUtils.CallMethod(() => { outputDataMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR_INFO, "Error input data. Map not valid"); }, false);
                }
            }
            return outputDataMap;
        }
        #endregion INTERNAL FUNCTIONS

        /// <summary>
        /// Start and Stop do no work; set-up happens lazily on the first login or refresh call.
        /// </summary>
        public void Start()
        {
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Returns 0 when both the NDK proxy and the web server client are initialised, and -1
        /// otherwise. It is called at the start of every public operation, so a failed attempt is
        /// simply retried on the next call.
        /// </summary>
        private int InitializeWebServerClient()
        {
            if (!ndk.Initialized)
            {
                ndk.InitializeWithApplicationContext(NDKUtils.GetApplicationContext(this));
            }

            if (!_initialize && ndk.Initialized)
            {
                // Configuration is read only while this instance's flag is false; after a success,
                // later changes to the configured values are not picked up.
                INDKConfiguration ptrConfigMng = (ndk.getObject("Ndk.Configuration") as INDKConfiguration);
                
                if (ptrConfigMng != null)
                {
                    string client_id = "";
                    string client_secret = "";
                    string urlBase = "";
                    string urlAuthorizePath = "";
                    string urlTokenPath = "";

                    // Each value is read with index 0 and a configuration type; a value that is
                    // missing or not a string leaves the variable null.
                    COMUtils.CallMethod(() => { client_id = ptrConfigMng.Get(0, (int)ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_OAUTH_CLIENT_ID) as string; }, false);
                    COMUtils.CallMethod(() => { client_secret = ptrConfigMng.Get(0, (int)ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_OAUTH_CLIENT_SECRET) as string; }, false);
                    COMUtils.CallMethod(() => { urlBase = ptrConfigMng.Get(0, (int)ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_WEB_OAUTH_SERVER) as string; }, false);
                    COMUtils.CallMethod(() => { urlAuthorizePath = ptrConfigMng.Get(0, (int)ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_WEB_OAUTH_AUTHORIZE_PATH) as string; }, false);
                    COMUtils.CallMethod(() => { urlTokenPath = ptrConfigMng.Get(0, (int)ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_WEB_OAUTH_TOKEN_PATH) as string; }, false);

                    // Endpoints are formed by plain concatenation with no separator added, so the
                    // base and path values must join into an absolute URI. Otherwise the Uri
                    // constructor throws here, outside the try below, and the exception reaches
                    // the calling method.
                    var authenticationServer = new DotNetOpenAuth.OAuth2.AuthorizationServerDescription
                    {
                        AuthorizationEndpoint = new Uri(urlBase + urlAuthorizePath),
                        TokenEndpoint = new Uri(urlBase + urlTokenPath),
                    };

                    // Without a non-empty client id and secret no client is built, _initialize
                    // stays false and the method returns -1.
                    if ((client_id != null && client_id.Length > 0) && (client_secret != null && client_secret.Length > 0))
                    {
                        try
                        {
                            _webServerClient = new DotNetOpenAuth.OAuth2.WebServerClient(authenticationServer
                                , clientIdentifier: client_id
                                , clientSecret: client_secret
                                );
                            // A successful constructor call is the only place _initialize becomes
                            // true.
                            if (_webServerClient != null)
                            {
                                _initialize = true;
                            }
                        }
                        catch (Exception e)
                        {
                            // A constructor failure is only logged; the flag stays false, so the
                            // next call tries again.
                            Logger.GetLogger().TraceMessage("AUTHENTICATION", Logger.LogLevel.E_ERROR, "Error initializing Web Server Client. Expcetion: {0}", e.ToString());
                        }
                    }
                }
            }

            if (!ndk.Initialized || !_initialize)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Wraps the error map from getResultMapData in a new NDK event. If either object cannot be
        /// created, the event carries no data or is null, and the listener is notified with that
        /// value unchanged.
        /// </summary>
        private INDKEvent getResultData(int error, string extendError)
        {
            INDKStringMap ptrErrorData = getResultMapData(error, extendError);
            INDKEvent evtData = ndk.getObject("Ndk.Event") as INDKEvent;
            if (evtData != null && ptrErrorData != null)
            {
                COMUtils.CallMethod(() => { evtData.SetEventData(ptrErrorData); }, false);
            }
            return evtData;
        }

        /// <summary>
        /// Builds a map holding only the error code and the error-info text, the same two keys the
        /// internal methods use, so callers read failures the same way whatever their source.
        /// </summary>
        private INDKStringMap getResultMapData(int error, string extendError)
        {
            INDKStringMap errorMap = ndk.getObject("Ndk.StringMap") as INDKStringMap;
            if (errorMap != null)
            {
                COMUtils.CallMethod(() => { errorMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR, error); }, false);
                COMUtils.CallMethod(() => { errorMap.SetElement(AuthorizationManager.OUTPUT_MAP_KEY_ERROR_INFO, extendError); }, false);
            }
            return errorMap;
        }
    }
}
