/*
 * Performs the account login used for the VPN and stores the resulting tokens in the shared VPN
 * model. doLogin runs synchronously and returns the result map. doLoginAsync performs the same
 * steps on a BackgroundWorker and hands the map to a callback. Both pass a one-element scope list
 * built by getMyAccountScope, which reads product properties and may append the license client ID.
 */
using NdkCoreApiLib;
using BridaRex.Utils;
using System;
using System.Collections.Generic;

namespace ConsoleCommonWpfLib.Utils
{
    public class VPNUtils
    {
        #region Scope
        /// <summary>
        /// Scope defined to read user account informations
        /// </summary>
        private static string SCOPE_MY_ACCOUNT_READ_ONLY = "myaccount.account.readonly";

        /// <summary>
        /// Delegate to manage an async login with callback
        /// </summary>
        /// <param name="resultLoginData"></param>
        public delegate void DoLoginAsyncCallback(INDKStringMap resultLoginData);

        /// <summary>
        /// Makes a vpn login in background and passes the result data to the callback
        /// </summary>
        public static void doLoginAsync(string email = null, string pass = null, DoLoginAsyncCallback callback = null)
        {
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            // Runs on a thread-pool thread, so the login does not block the caller. The body
            // repeats doLogin's steps and stores the map in evento.Result for the completion
            // handler.
            worker.DoWork += (object s,System.ComponentModel.DoWorkEventArgs evento) =>
            {
                string myAccountScope = getMyAccountScope();
                Logger.GetLogger().TraceMessage("VPN_UTILS", Logger.LogLevel.Information, "doLogin() -> Call to login with scope: {0}", myAccountScope);
                INDKStringMap resultLoginData = AuthorizationManager.Login(email, pass, new System.Collections.Generic.List<string>()
                {
                    {myAccountScope}
                });
                if (resultLoginData != null)
                {
                    // These defaults stay if a read does not assign: empty tokens lead to the log
                    // branch below, and expirationDate stays 0.
                    string normalToken = "";
                    string refreshToken = "";
                    double expirationDate = 0;
                    COMUtils.CallMethod(() => { normalToken = resultLoginData.GetElement(AuthorizationManager.OUTPUT_MAP_KEY_REFRESH_NORMAL_TOKEN) as string; }, false);
                    COMUtils.CallMethod(() => { refreshToken = resultLoginData.GetElement(AuthorizationManager.OUTPUT_MAP_KEY_REFRESH_ALTERNATE_TOKEN) as string; }, false);
                    COMUtils.CallMethod(() => { expirationDate = Convert.ToDouble(resultLoginData.GetElement(AuthorizationManager.OUTPUT_MAP_KEY_LOGIN_EXPIRATION_DATE)); }, false);

                    //Update the token in the VPN model
                    if(!string.IsNullOrEmpty(normalToken) && !string.IsNullOrEmpty(refreshToken))
                    {
                        // Tokens are stored only when both are non-empty; the expiration date is
                        // passed as read and may be 0.
                        GlobalDataModel.Instance.VPNModelObj.UpdateTokens(normalToken, refreshToken, expirationDate);
                    }
                    else
                    {
                        Logger.GetLogger().TraceMessage("VPN_UTILS", Logger.LogLevel.Information, "doLogin() ->Result token or alternate token invalid. Token empty: {0}, alternate token empty: {1}", string.IsNullOrEmpty(normalToken), string.IsNullOrEmpty(refreshToken));
                    }
                }
                else
                {
                    Logger.GetLogger().TraceMessage("VPN_UTILS", Logger.LogLevel.Information, "doLogin() -> Login data invalid");
                }
                evento.Result = resultLoginData;
            };
            // Raised on the context captured by RunWorkerAsync, so a login started on the UI
            // thread completes on the UI thread. An exception from DoWork shows up as e.Error.
            // Result is read only when there is no error, because reading it otherwise throws, and
            // in that case the callback gets null.
            worker.RunWorkerCompleted += (object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) =>
            {
                if (e.Error != null)
                    Logger.GetLogger().TraceMessage("VPN_UTILS", Logger.LogLevel.Error, "doLoginAsync() -> Login failed: {0}", e.Error.Message);
                // The callback also receives null when the login itself returned null, so a null
                // here does not tell a failed login from an exception.
                if (callback != null)
                    callback(e.Error == null ? (INDKStringMap)e.Result : null);
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Makes a vpn login with login/password or refresh tokens
        /// </summary>
        /// <returns>result data of the login process</returns>
        public static INDKStringMap doLogin(string email = null, string pass = null)
        {
            string myAccountScope = getMyAccountScope();
            Logger.GetLogger().TraceMessage("VPN_UTILS", Logger.LogLevel.Information, "doLogin() -> Call to login with scope: {0}", myAccountScope);
            INDKStringMap resultLoginData = AuthorizationManager.Login(email, pass, new System.Collections.Generic.List<string>()
            {
                {myAccountScope}
            });
            if (resultLoginData != null)
            {
                string normalToken = "";
                string refreshToken = "";
                double expirationDate = 0;
                COMUtils.CallMethod(() => { normalToken = resultLoginData.GetElement(AuthorizationManager.OUTPUT_MAP_KEY_REFRESH_NORMAL_TOKEN) as string; }, false);
                COMUtils.CallMethod(() => { refreshToken = resultLoginData.GetElement(AuthorizationManager.OUTPUT_MAP_KEY_REFRESH_ALTERNATE_TOKEN) as string; }, false);
                COMUtils.CallMethod(() => { expirationDate = Convert.ToDouble(resultLoginData.GetElement(AuthorizationManager.OUTPUT_MAP_KEY_LOGIN_EXPIRATION_DATE)); }, false);

                //Update the token in the VPN model
                if(!string.IsNullOrEmpty(normalToken) && !string.IsNullOrEmpty(refreshToken))
                {
                    GlobalDataModel.Instance.VPNModelObj.UpdateTokens(normalToken, refreshToken, expirationDate);
                }
                else
                {
                    Logger.GetLogger().TraceMessage("VPN_UTILS", Logger.LogLevel.Information, "doLogin() ->Result token or alternate token invalid. Token empty: {0}, alternate token empty: {1}", string.IsNullOrEmpty(normalToken), string.IsNullOrEmpty(refreshToken));
                }
            }
            else
            {
                Logger.GetLogger().TraceMessage("VPN_UTILS", Logger.LogLevel.Information, "doLogin() -> Login data invalid");
            }

            // The map is returned even when the tokens were not stored, so callers must check it
            // themselves; null means the login returned no data.
            return resultLoginData;
        }

        /// <summary>
        /// Indicates the Scope that must be used to login
        /// </summary>
        /// <returns>The scope to use in the login process</returns>
        public static string getMyAccountScope()
        {
            //Check if product has personal account
            string myAccountScope = GlobalDataModel.Instance.ProductInfoData.ProductProperties["PASMyAccountScope"] as string;
            // A missing, non-string or empty PASMyAccountScope property falls back to the
            // read-only account scope.
            if ((string.IsNullOrEmpty(myAccountScope)))
            {
                Logger.GetLogger().TraceMessage("VPN_UTILS", Logger.LogLevel.Error, "getMyAccountScope() -> Error. Invalid my account scope. Use default.");
                myAccountScope = SCOPE_MY_ACCOUNT_READ_ONLY;
            }

            //Check if personal account is private
            if (!Convert.ToBoolean(GlobalDataModel.Instance.ProductInfoData.ProductProperties["HasMyAccount"]))
            {
                Logger.GetLogger().TraceMessage("VPN_UTILS", Logger.LogLevel.Verbose, "getMyAccountScope() -> The product has not my account. Append client id");
                // The client ID is appended when HasMyAccount converts to false, including when
                // the property is absent, since Convert.ToBoolean(null) is false. For example, the
                // default scope with client ID abc gives myaccount.account.readonly.abc.
                myAccountScope += "." + GlobalDataModel.Instance.LicenseData.MainProductData.ClientID;
            }
            Logger.GetLogger().TraceMessage("VPN_UTILS", Logger.LogLevel.Verbose, "getMyAccountScope() -> Return: {0}", myAccountScope);
            return myAccountScope;
        }
        #endregion

    }
}
