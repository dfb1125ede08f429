/*
 * Builds native string maps holding login or token-refresh arguments and hands them to the
 * VELROBEX.Authorization object obtained from the NDK proxy. Each operation comes in a blocking
 * form that returns the result map and a form that passes a listener instead. Every method fetches
 * the proxy and creates fresh native containers on each call, so the class keeps no state between
 * calls. The key constants name the entries of those maps, and the ERRORS values are the codes
 * stored under ERROR.
 */
using System.Collections.Generic;
using NdkCoreApiLib;
using BridaRex.Utils;
using PSCCGUIUtilsLib;

namespace ConsoleCommonWpfLib.Utils
{
    /// <summary>
    /// Static helpers that pack arguments into native string maps and pass them to the
    /// "VELROBEX.Authorization" object, either blocking or with a listener.
    /// </summary>
    public class AuthorizationManager
    {
        /// <summary>
        /// Keys of the input map Login builds. The scope list is stored under LIST_SCOPES as a
        /// native list object, not as a string.
        /// </summary>
        public static string INPUT_MAP_KEY_LOGIN_EMAIL = "EMAIL";
        public static string INPUT_MAP_KEY_LOGIN_PASS = "PASS";
        public static string INPUT_MAP_KEY_LOGIN_LIST_SCOPES = "LIST_SCOPES";

        /// <summary>
        /// Keys read from a successful login result. The refresh input keys below use the same
        /// strings "TOKEN" and "REFRESH_TOKEN", so values taken from a login result can be passed
        /// straight to RefreshToken.
        /// </summary>
        public static string OUTPUT_MAP_KEY_LOGIN_TOKEN = "TOKEN";
        public static string OUTPUT_MAP_KEY_LOGIN_REFRESH_TOKEN = "REFRESH_TOKEN";
        public static string OUTPUT_MAP_KEY_LOGIN_EXPIRATION_DATE = "EXPIRATION_DATE";

        public static string INPUT_MAP_KEY_REFRESH_NORMAL_TOKEN = "TOKEN";
        public static string INPUT_MAP_KEY_REFRESH_ALTERNATE_TOKEN = "REFRESH_TOKEN";
        public static string OUTPUT_MAP_KEY_REFRESH_NORMAL_TOKEN = "TOKEN";
        public static string OUTPUT_MAP_KEY_REFRESH_ALTERNATE_TOKEN = "REFRESH_TOKEN";
        public static string OUTPUT_MAP_KEY_REFRESH_EXPIRATION_DATE = "EXPIRATION_DATE";
        /// <summary>
        /// Error entries. Login writes ERROR and ERROR_INFO itself when it cannot create its input
        /// containers.
        /// </summary>
        public static string OUTPUT_MAP_KEY_ERROR = "ERROR";
        public static string OUTPUT_MAP_KEY_ERROR_INFO = "ERROR_INFO";
        public static string OUTPUT_MAP_KEY_ERROR_INFO_EXTEND = "ERROR_INFO_EXTEND";
        
        public enum ERRORS
        {
            OK_NEW_TOKENS = 0,
            OK_SAME_TOKEN,
            ERROR_INPUT_DATA_INVALID,
            ERROR_WITH_INITIALIZATION,
            ERROR_EXCEPTION,
            ERROR_HTTP_EXCEPTION,
            ERROR_GENERIC,
            // Names the authorization COM class returns the same codes under.
            ERROR_NONE = OK_NEW_TOKENS,
            /// <summary>
            /// Because the aliases share values, ERROR_BAD_REQUEST and OK_SAME_TOKEN are both 1, so
            /// a switch on ERRORS cannot list both as case labels.
            /// </summary>
            ERROR_BAD_REQUEST = OK_SAME_TOKEN,
            ERROR_INVALID_DATA = ERROR_INPUT_DATA_INVALID,
            ERROR_CLIENT_GENERIC = ERROR_WITH_INITIALIZATION,
            ERROR_BAD_URI = ERROR_HTTP_EXCEPTION
        }

        /// <summary>
        /// Blocking login. Returns the authorization object's result map. If the native map or list
        /// could not be created, it returns the map created at the start, holding the error entries
        /// instead.
        /// </summary>
        public static INDKStringMap Login(string email, string pass, List<string> scopes)
        {
            NDKProxy ndk = NDKProxy.getInstance("PSUAConsole.dat", true);

            INDKStringMap ndkRetVal = ndk.getObject("Ndk.StringMap") as INDKStringMap;
            INDKStringMap ptrLoginData = ndk.getObject("Ndk.StringMap") as INDKStringMap;
            INDKList ptrScopesList = ndk.getObject("Ndk.List") as INDKList;
            if (ptrLoginData != null && ptrScopesList != null)
            {
                // A null scopes list throws before anything is sent. An empty one still attaches
                // an empty list under LIST_SCOPES.
                foreach (string scope in scopes)
                {
                    COMUtils.CallMethod(() => { ptrScopesList.Add(scope); });
                }

                // A null email or password is left out of the map rather than stored.
                if (email != null) COMUtils.CallMethod(() => { ptrLoginData.SetElement(INPUT_MAP_KEY_LOGIN_EMAIL, email); });
                if (pass != null) COMUtils.CallMethod(() => { ptrLoginData.SetElement(INPUT_MAP_KEY_LOGIN_PASS, pass); });
                COMUtils.CallMethod(() => { ptrLoginData.SetElement(INPUT_MAP_KEY_LOGIN_LIST_SCOPES, ptrScopesList); });
                IAuthorization ptrAuthorization = ndk.getObject("VELROBEX.Authorization") as IAuthorization;
                if (ptrAuthorization != null)
                {
                    // The lambda captures the local ndkRetVal, so this assignment replaces the
                    // pre-created map. If the result is not an INDKStringMap, the as-cast makes
                    // the returned value null.
                    COMUtils.CallMethod(() => { ndkRetVal = ptrAuthorization.Login(ptrLoginData) as INDKStringMap; });
                }
            }
            else
            {
                // Reached when either input container is missing. ERROR gets
                // ERROR_INPUT_DATA_INVALID, whose value is 2, and ERROR_INFO gets a text
                // explanation.
                COMUtils.CallMethod(() => { ndkRetVal.SetElement(OUTPUT_MAP_KEY_ERROR, ERRORS.ERROR_INPUT_DATA_INVALID); });
                COMUtils.CallMethod(() => { ndkRetVal.SetElement(OUTPUT_MAP_KEY_ERROR_INFO, "Scopes are invalid or can't connect with ndk"); });
            }
            return ndkRetVal;
        }

        /// <summary>
        /// Builds the same input map as Login but passes it, with the listener, to the
        /// authorization object's LoginAsync and returns nothing. If the containers or the object
        /// cannot be obtained, the listener is never handed on.
        /// </summary>
        public static void LoginAsync(string email, string pass, List<string> scopes, INDKListener listener)
        {
            NDKProxy ndk = NDKProxy.getInstance("PSUAConsole.dat", true);

            INDKStringMap ptrLoginData = ndk.getObject("Ndk.StringMap") as INDKStringMap;
            INDKList ptrScopesList = ndk.getObject("Ndk.List") as INDKList;
            if (ptrLoginData != null && ptrScopesList != null)
            {
                foreach (string scope in scopes)
                {
                    COMUtils.CallMethod(() => { ptrScopesList.Add(scope); });
                }

                // Unlike Login, email and password are set here without a null check.
                COMUtils.CallMethod(() => { ptrLoginData.SetElement(INPUT_MAP_KEY_LOGIN_EMAIL, email); });
                COMUtils.CallMethod(() => { ptrLoginData.SetElement(INPUT_MAP_KEY_LOGIN_PASS, pass); });
                COMUtils.CallMethod(() => { ptrLoginData.SetElement(INPUT_MAP_KEY_LOGIN_LIST_SCOPES, ptrScopesList); });
                IAuthorization ptrAuthorization = ndk.getObject("VELROBEX.Authorization") as IAuthorization;
                if (ptrAuthorization != null)
                {
                    COMUtils.CallMethod(() => { ptrAuthorization.LoginAsync(ptrLoginData, listener); });
                }
            }
        }

        /// <summary>
        /// Blocking refresh. Returns null when the input map or the authorization object is
        /// unavailable, since ndkRetVal starts as null and only the call below assigns it.
        /// </summary>
        public static INDKStringMap RefreshToken(string token, string refreshToken)
        {
            INDKStringMap ndkRetVal = null;

            NDKProxy ndk = NDKProxy.getInstance("PSUAConsole.dat", true);

            INDKStringMap ptrLoginData = ndk.getObject("Ndk.StringMap") as INDKStringMap;
            if (ptrLoginData != null)
            {
                // Both tokens go in under their own keys, "TOKEN" and "REFRESH_TOKEN".
                COMUtils.CallMethod(() => { ptrLoginData.SetElement(INPUT_MAP_KEY_REFRESH_NORMAL_TOKEN, token); });
                COMUtils.CallMethod(() => { ptrLoginData.SetElement(INPUT_MAP_KEY_REFRESH_ALTERNATE_TOKEN, refreshToken); });
                IAuthorization ptrAuthorization = ndk.getObject("VELROBEX.Authorization") as IAuthorization;
                if (ptrAuthorization != null)
                {
                    COMUtils.CallMethod(() => { ndkRetVal = ptrAuthorization.RefreshToken(ptrLoginData) as INDKStringMap; });
                }
            }

            return ndkRetVal;
        }

        /// <summary>
        /// Builds the same two-entry map as RefreshToken and hands it, with the listener, to the
        /// authorization object's RefreshTokenAsync.
        /// </summary>
        public static int RefreshTokenAsync(string token, string refreshToken, INDKListener listener)
        {
            int ndkRetVal = -1;

            NDKProxy ndk = NDKProxy.getInstance("PSUAConsole.dat", true);

            INDKStringMap ptrLoginData = ndk.getObject("Ndk.StringMap") as INDKStringMap;
            if (ptrLoginData != null)
            {
                COMUtils.CallMethod(() => { ptrLoginData.SetElement(INPUT_MAP_KEY_REFRESH_NORMAL_TOKEN, token); });
                COMUtils.CallMethod(() => { ptrLoginData.SetElement(INPUT_MAP_KEY_REFRESH_ALTERNATE_TOKEN, refreshToken); });
                IAuthorization ptrAuthorization = ndk.getObject("VELROBEX.Authorization") as IAuthorization;
                if (ptrAuthorization != null)
                {
                    COMUtils.CallMethod(() => { ptrAuthorization.RefreshTokenAsync(ptrLoginData, listener); });
                }
            }

            return ndkRetVal;
        }
    }
}
