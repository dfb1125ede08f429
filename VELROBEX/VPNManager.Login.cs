/*
 * Manages the VPN SDK session: it logs in and out, logs in again, fetches the location list and
 * tells NDK listeners whether a new login is required. LoginImpl does the actual login, and Login
 * runs it under the synchLogin lock. LoginImpl checks the module, install, platform and restart
 * state, then chooses an OAuth or anonymous login, and on token trouble refreshes through STS and
 * retries itself once. The methods share isLoggedIn and sdkAccessToken, which a successful login
 * sets and Logout clears, along with the STS retry counter, the unban timestamp and the cached
 * location list. GetCountriesAsync and LoginIsRequiredWrapper log in on demand and report their
 * outcome to each queued listener through COM calls wrapped in COMUtils.CallMethod.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Management;
using System.Security.Cryptography;
using System.ServiceProcess;
using UnifiedSDK;
using RPC = UnifiedSDK.Core.RPC;
using UnifiedSDK.Core.Exceptions;
using System.IO.IsolatedStorage;

namespace VELROBEX
{
    public partial class VPNManager : PSCCGUIUtilsLib.IVPNManager, PSUAApiLib.IUAService
    {
        /// <summary>
        /// Runs one login attempt synchronously and returns a ResultOperations whose Result holds a
        /// UAOpResult code. The reentrancy flag allows a single nested retry. Every recursive call
        /// passes false, and with false the token-error branches return UA_OP_RES_UNAUTHORIZED
        /// instead of refreshing, so the recursion goes at most one level deep. Login calls this
        /// method while holding synchLogin, so the nested retry also runs under that lock.
        /// </summary>
        private ResultOperations LoginImpl(CancellationToken token, bool reentrancy)
        {
            BridaRex.Utils.Logger.GetLogger().TraceMessage(
                          "VPN_CLIENT_AREA",
                          BridaRex.Utils.Logger.LogLevel.TRACE,
                          "LoginImpl() Enter. Reentrancy {0}", reentrancy.ToString());

            // Every check below compares Result against UA_OP_RES_SUCCESS, so the flow relies on a
            // fresh ResultOperations holding that value until something sets a failure.
            ResultOperations res = new ResultOperations();

            // A cancelled token returns before any state is read or changed. The token cleanup
            // further down is skipped too, because it sits inside the else branch.
            if (token.IsCancellationRequested)
            {
                res.Result = (uint)UAOpResult.UA_OP_RES_CANCELED;
                res.ExtendedResult = "Task is cancelled by token source";
            }
            else
            {
                try
                {
                    // If a session is already open, the fresh result is returned at once. This
                    // skips the exit log at the end of the method and leaves the tokens untouched.
                    if (isLoggedIn)
                    {
                        BridaRex.Utils.Logger.GetLogger().TraceMessage(
                             "VPN_CLIENT_AREA",
                             BridaRex.Utils.Logger.LogLevel.DEBUG,
                              "LoginImpl() Already logged");
                        return res;
                    }

                    // Service types above 1 log in with the OAuth token; types of 1 or below log
                    // in anonymously. For example, a CurrentServiceVPNType of 2 gives true and 1
                    // gives false.
                    bool serviceTypePro = CurrentServiceVPNType > 1;

                    // Four gates run in order, and each runs only while Result is still
                    // UA_OP_RES_SUCCESS. The first gate that fails sets the code and message, and
                    // the rest are skipped. For example, a VPN that is both disabled and not
                    // installed reports only "Module vpn not enabled".
                    if (res.Result == (uint)UAOpResult.UA_OP_RES_SUCCESS && !VPNEnabled)
                    {
                        res.Result = (uint)UAOpResult.UA_OP_RES_BADSTATE;
                        res.ExtendedResult = "Module vpn not enabled";
                    }
                    if (res.Result == (uint)UAOpResult.UA_OP_RES_SUCCESS && !IsVPNInstalled())
                    {
                        res.Result = (uint)UAOpResult.UA_OP_RES_BADSTATE;
                        res.ExtendedResult = "Module vpn not installed";
                    }
                    if (res.Result == (uint)UAOpResult.UA_OP_RES_SUCCESS && !BridaRex.Utils.GlobalDataModel.Instance.ServiceHealthData.PlatformServiceOnline)
                    {
                        res.Result = (uint)UAOpResult.UA_OP_RES_BADSTATE;
                        res.ExtendedResult = "Platform service is not available";
                    }
                    if (res.Result == (uint)UAOpResult.UA_OP_RES_SUCCESS && VPNRequireSystemRestart())
                    {
                        res.Result = (uint)UAOpResult.UA_OP_RES_BADSTATE;
                        res.ExtendedResult = "System restart is required";
                    }

                    // hasMyAccount records whether LoginSTS succeeded on this pass. It stays false
                    // when LoginSTS is not called, which keeps the token check block below open to
                    // run.
                    bool hasMyAccount = false;
                    if (!isLoggedIn && res.Result == (uint)UAOpResult.UA_OP_RES_SUCCESS)
                    {
                       
                         if (res.Result == (uint)UAOpResult.UA_OP_RES_SUCCESS)
                        {

                            // A pro login with no alternate OAuth token first clears the stored
                            // tokens. It then tries LoginSTS only when the HasMyAccount product
                            // property converts to false. Convert.ToBoolean returns false for
                            // null, and throws for any string other than true or false, which the
                            // outer catch turns into UA_OP_RES_FAILED. When the property is true,
                            // LoginSTS is skipped and the attempt ends as unauthorized.
                            if (serviceTypePro && string.IsNullOrWhiteSpace(GetOAuthAlternatToken()))
                            {
                                UpdateTokens("", "", 0);

                                if (!Convert.ToBoolean(BridaRex.Utils.GlobalDataModel.Instance.ProductInfoData.ProductProperties["HasMyAccount"]))
                                    hasMyAccount = LoginSTS();

                                if (!hasMyAccount)
                                {
                                    res.Result = (uint)UAOpResult.UA_OP_RES_UNAUTHORIZED;
                                    res.ExtendedResult = "Tokens are empty or invalid";
                                }
                            }

                            // This runs only on the outer call, on a pro login that succeeded so
                            // far, when STS calls are not banned and LoginSTS did not just
                            // succeed. Because && short-circuits, CheckIfNeccesaryRefreshTokens is
                            // called only when every earlier condition holds. Only its TokenErrors
                            // status counts as tokens that cannot be used.
                            if ((!hasMyAccount && serviceTypePro && res.Result == (uint)UAOpResult.UA_OP_RES_SUCCESS)
                                            && reentrancy
                                            && !IsSTSCallsBanned()
                                            && CheckIfNeccesaryRefreshTokens(false, 0) == STSCallStatus.TokenErrors)
                            {
                                BridaRex.Utils.Logger.GetLogger().TraceMessage(
                                "VPN_CLIENT_AREA",
                                BridaRex.Utils.Logger.LogLevel.TRACE,
                                "Login() Tokens are invalid.");
                               
                                // The tokens are cleared before the branch, so neither outcome
                                // keeps the rejected token. Without HasMyAccount, the method
                                // retries once with reentrancy false. If GetOAuthAlternatToken
                                // then returns empty, the nested call can reach LoginSTS through
                                // the empty-token branch above. With HasMyAccount, the caller gets
                                // UA_OP_RES_UNAUTHORIZED.
                                UpdateTokens("", "", 0);

                                if (!Convert.ToBoolean(BridaRex.Utils.GlobalDataModel.Instance.ProductInfoData.ProductProperties["HasMyAccount"]))
                                {
                                    return LoginImpl(token, false);
                                }
                                else
                                {
                                    res.Result = (uint)UAOpResult.UA_OP_RES_UNAUTHORIZED;
                                    res.ExtendedResult = "Tokens are empty or invalid";
                                }
                            }

                            // An active STS ban stops a pro login here with UA_OP_RES_BANNED. The
                            // message includes timestampToBeUnbanned converted to local time. A
                            // free login never takes this branch, because it needs serviceTypePro.
                            if (res.Result == (uint)UAOpResult.UA_OP_RES_SUCCESS && serviceTypePro && IsSTSCallsBanned())
                            {
                                res.Result = (uint)UAOpResult.UA_OP_RES_BANNED;
                                res.ExtendedResult = String.Format("STS calls are banned. Banned until {0}",
                                    BridaRex.Utils.TimeUtils.UnixTimeToLocalDateTime(this.timestampToBeUnbanned));

                            }
                            else if (res.Result == (uint)UAOpResult.UA_OP_RES_SUCCESS)
                            {
                                // A pro request sends the OAuth token under a fixed method string.
                                // A free request sends the SDK's Anonymous method name and a null
                                // token.
                                RPC.Vpn.LoginRequest request = new RPC.Vpn.LoginRequest();
                                if (serviceTypePro)
                                {
                                    BridaRex.Utils.Logger.GetLogger().TraceMessage(
                                                   "VPN_CLIENT_AREA",
                                                    BridaRex.Utils.Logger.LogLevel.TRACE,
                                                    "LoginImpl() Login type PRO");
                                    request.Method = "panda";
                                    request.Token = GetOAuthToken();
                                }
                                else
                                {
                                    BridaRex.Utils.Logger.GetLogger().TraceMessage(
                                                    "VPN_CLIENT_AREA",
                                                    BridaRex.Utils.Logger.LogLevel.TRACE,
                                                    "LoginImpl() Login type FREE");
                                    request.Method = UnifiedSDK.Core.Model.Enums.AuthenticationMethod.Anonymous.ToString();
                                    request.Token = null;
                                }
                                // On a pro login, a nonzero timestampToBeUnbanned skips the SDK
                                // call altogether. That leaves response null, so the null-response
                                // handling below sends the flow to the token refresh path.
                                bool waitToUnban = serviceTypePro && timestampToBeUnbanned != 0;

                                global::UnifiedSDK.Core.RPC.Vpn.LoginResponse response = null;
                                if (!waitToUnban)
                                {
                                    try
                                    {
                                        // The async SDK call runs on the thread pool and this
                                        // thread blocks on it. Login holds a lock around this
                                        // method, and C# does not allow await inside a lock.
                                        // Running it in Task.Run means the call's continuations do
                                        // not need the blocked thread. GetAwaiter().GetResult()
                                        // rethrows the SDK's own exception rather than an
                                        // AggregateException, and the catch turns it into
                                        // UA_OP_RES_FAILED with response left null.
                                        response = Task.Run(async () => // <- marked async
                                      {
                                          return await this.UnifiedSdkObject.LoginAsync(request).ConfigureAwait(false);
                                      }).GetAwaiter().GetResult();
                                    }
                                    catch (Exception tex)
                                    {
                                        res.Result = (uint)(UAOpResult.UA_OP_RES_FAILED);
                                        res.ExtendedResult = tex.ToString();
                                    }
                                }

                              
                                // Any response, success or failure, is attached as ResponseObject
                                // and summarised in ExtendedResult. The failure branches below
                                // append to that summary, except the retry, which replaces the
                                // whole result.
                                if (response != null)
                                {
                                    res.ExtendedResult = String.Format("Login Result: <{0}>, Error: <{1}>", response.Result.ToString(), response.Message);
                                    res.ResponseObject = response;
                                    // Within these methods, this is the only place isLoggedIn
                                    // becomes true. The SDK access token stored here is the one
                                    // that Logout and GetCountriesAsync send afterwards.
                                    if (response.Result == global::UnifiedSDK.Core.Model.Enums.ResponseResult.Success)
                                    {
                                        sdkAccessToken = response.AccessToken;
                                        isLoggedIn = true;
                                        SetLoginName(response.Name);

                                        BridaRex.Utils.Logger.GetLogger().TraceMessage(
                                                        "VPN_CLIENT_AREA",
                                                        BridaRex.Utils.Logger.LogLevel.TRACE,
                                                        "LoginImpl() Vpn token obtained");
                                    }
                                    else
                                    {
                                        // Forbidden is reported as it is. Every other failure
                                        // starts as UA_OP_RES_FAILED, and is refined only when the
                                        // SDK reports an invalid token on a pro login.
                                        if (response.Result == global::UnifiedSDK.Core.Model.Enums.ResponseResult.Forbidden)
                                        {
                                            res.Result = (uint)UAOpResult.UA_OP_RES_FORBIDDEN;
                                        }
                                        else
                                        {
                                            res.Result = (uint)UAOpResult.UA_OP_RES_FAILED;

                                            if (IsTokenInvalid(response) && serviceTypePro)
                                            {
                                                // On the outer call, an invalid token triggers one
                                                // STS refresh. A TokenErrors status decrements
                                                // attemtpsRefreshValidTokens, and any other status
                                                // resets it to 3. For example, after a reset to 3,
                                                // three logins in a row whose refresh returns
                                                // TokenErrors take the counter to 2, 1 and 0. Only
                                                // the third clears the tokens and returns
                                                // UA_OP_RES_UNAUTHORIZED; the first two stay
                                                // UA_OP_RES_FAILED.
                                                if (reentrancy)
                                                {
                                                    STSCallStatus sts = RefreshTokens(false);
                                                    if (sts == STSCallStatus.TokenErrors)
                                                    {
                                                        res.ExtendedResult += String.Format("AdditionalInfo: <STS call return bad request with tokens>");

                                                        if (--this.attemtpsRefreshValidTokens == 0)
                                                        {
                                                            BridaRex.Utils.Logger.GetLogger().TraceMessage(
                                                                                    "VPN_CLIENT_AREA",
                                                                                    BridaRex.Utils.Logger.LogLevel.WARNING,
                                                                                    "LoginImpl(): Max attemtps exceeded for update tokens");

                                                            UpdateTokens("", "", 0d);
                                                            this.attemtpsRefreshValidTokens = 3;
                                                            res.Result = (uint)UAOpResult.UA_OP_RES_UNAUTHORIZED;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        this.attemtpsRefreshValidTokens = 3;

                                                        // A successful refresh retries the whole login once
                                                        // with reentrancy false, and the nested result
                                                        // replaces this one entirely, including its
                                                        // ExtendedResult. If the refresh leaves an empty
                                                        // OAuth token, the call reports unauthorized without
                                                        // retrying.
                                                        if (sts == STSCallStatus.OK)
                                                        {
                                                            // Reintentar login
                                                           if (!string.IsNullOrWhiteSpace(GetOAuthToken()))
                                                           {
                                                                res = LoginImpl(token, false);
                                                           }
                                                           else
                                                           {
                                                                res.Result = (uint)UAOpResult.UA_OP_RES_UNAUTHORIZED;
                                                                res.ExtendedResult += String.Format("AdditionalInfo: <STS returns empty token>");
                                                           }
                                                       }
                                                       else if (sts == STSCallStatus.Banned)
                                                       {
                                                            res.Result = (uint)UAOpResult.UA_OP_RES_BANNED;
                                                            res.ExtendedResult += String.Format("AdditionalInfo: <STS calls are banned. Banned until {0}>",
                                                            BridaRex.Utils.TimeUtils.UnixTimeToLocalDateTime(this.timestampToBeUnbanned));
                                                        }
                                                        else
                                                        {
                                                            res.Result = (uint)UAOpResult.UA_OP_RES_UNAUTHORIZED;
                                                        }

                                                    }

                                                }
                                                else
                                                {
                                                    // The nested retry does not refresh again. It
                                                    // reports unauthorized, and the cleanup after the
                                                    // try block turns that into a token wipe.
                                                    res.Result = (uint)UAOpResult.UA_OP_RES_UNAUTHORIZED;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A null response means the SDK call threw, returned null, or
                                    // was skipped because of waitToUnban. Cancellation is checked
                                    // first, so a cancel during the call is reported as
                                    // UA_OP_RES_CANCELED whatever else happened.
                                    if (token.IsCancellationRequested)
                                    {
                                        res.Result = (uint)UAOpResult.UA_OP_RES_CANCELED;
                                        res.ExtendedResult = "Task is cancelled by token source";
                                    }
                                    else
                                      if (waitToUnban)
                                    {
                                        // Si no intenta el login por estar bloqueadas las llamadas al sts porque ha superado el numero de intentos
                                        if (!serviceTypePro)
                                        {
                                            res.Result = (uint)UAOpResult.UA_OP_RES_FAILED;
                                            res.ExtendedResult = "Loging error";

                                        }
                                        else
                                        {
                                            // While a ban timestamp is set, the outer call still
                                            // tries RefreshTokens, and handles the status the same
                                            // way as the invalid-token branch above. The
                                            // differences are that messages replace ExtendedResult
                                            // instead of appending, and that TokenErrors below the
                                            // limit sets UA_OP_RES_FAILED itself, because no
                                            // earlier line set a failure on this path.
                                            if (reentrancy)
                                            {
                                                STSCallStatus sts = RefreshTokens(false);
                                                if (sts == STSCallStatus.TokenErrors)
                                                {
                                                    res.ExtendedResult = "STS call return bad request with tokens";
                                                    if (--this.attemtpsRefreshValidTokens == 0)
                                                    {
                                                        BridaRex.Utils.Logger.GetLogger().TraceMessage(
                                                                                "VPN_CLIENT_AREA",
                                                                                BridaRex.Utils.Logger.LogLevel.WARNING,
                                                                                "Login(): Max attemtps exceeded for update tokens");

                                                        UpdateTokens("", "", 0d);
                                                        this.attemtpsRefreshValidTokens = 3;
                                                        res.Result = (uint)UAOpResult.UA_OP_RES_UNAUTHORIZED;
                                                    }
                                                    else
                                                    {
                                                        res.Result = (uint)UAOpResult.UA_OP_RES_FAILED;
                                                    }
                                                }
                                                else
                                                {
                                                    this.attemtpsRefreshValidTokens = 3;

                                                    // After a successful refresh, the login is retried
                                                    // once without reentrancy. The nested call
                                                    // recomputes waitToUnban from timestampToBeUnbanned,
                                                    // so it reaches the SDK only if that timestamp is
                                                    // zero by then.
                                                    if (sts == STSCallStatus.OK)
                                                        {
                                                        // Reintentar login
                                                            if (!string.IsNullOrWhiteSpace(GetOAuthToken()))
                                                            {
                                                                res = LoginImpl(token, false);
                                                            }
                                                            else
                                                            {
                                                                res.Result = (uint)UAOpResult.UA_OP_RES_UNAUTHORIZED;
                                                                res.ExtendedResult = String.Format("STS returns empty token");
                                                            }
                                                    }
                                                    else if (sts == STSCallStatus.Banned)
                                                    {
                                                        res.Result = (uint)UAOpResult.UA_OP_RES_BANNED;
                                                        res.ExtendedResult = String.Format("STS calls are banned. Banned until {0}",
                                                                    BridaRex.Utils.TimeUtils.UnixTimeToLocalDateTime(this.timestampToBeUnbanned));
                                                    }
                                                    else
                                                    {
                                                        res.Result = (uint)UAOpResult.UA_OP_RES_UNAUTHORIZED;
                                                        res.ExtendedResult = "Token is invalid";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                res.Result = (uint)UAOpResult.UA_OP_RES_UNAUTHORIZED;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Reached when the SDK call threw or returned null and no
                                        // cancellation was requested. The exception text set in
                                        // the catch above stays in ExtendedResult.
                                        res.Result = (uint)UAOpResult.UA_OP_RES_FAILED;
                                    }
                                }
                            }

                        }
                        else
                        {
                            res.Result = (uint)UAOpResult.UA_OP_RES_IMPOSSIBLETOREADCREDENTIALS;
                        }


                    }
                }
                catch (Exception e)
                {
                    // Any exception from the gates, the product property lookup, the token helpers
                    // or a nested retry becomes UA_OP_RES_FAILED, with the full exception text as
                    // ExtendedResult.
                    res.Result = (uint)(UAOpResult.UA_OP_RES_FAILED);
                    res.ExtendedResult = e.ToString();
                }

                // Tokens are wiped on UA_OP_RES_UNAUTHORIZED only when reentrancy is false, which
                // means the nested retry or a caller that passed false. On the outer call, the
                // unauthorized paths clear tokens only where they call UpdateTokens themselves.
                if (!reentrancy && res.Result == (uint)UAOpResult.UA_OP_RES_UNAUTHORIZED)
                {
                    // Limpiar Tokens pq no son validos
                    BridaRex.Utils.Logger.GetLogger().TraceMessage(
                            "VPN_CLIENT_AREA",
                            BridaRex.Utils.Logger.LogLevel.DEBUG,
                            "Login() Remove invalid tokens.");

                     UpdateTokens("", "", 0);
                }
            }

            // Every path reaches this log except the early returns above.
            BridaRex.Utils.Logger.GetLogger().TraceMessage(
                        "VPN_CLIENT_AREA",
                        BridaRex.Utils.Logger.LogLevel.DEBUG,
                        "Login() Result: {0} Extended Result: <{1}>", res.Result, res.ExtendedResult);


            return res;
        }

        /// <summary>
        /// Stores the SDK's login name as the UserName config value, through the
        /// PSCCGUIUtils.Config object obtained from ndk. If ndk returns no object of that
        /// interface, the name is only logged. The setter runs through COMUtils.CallMethod, and its
        /// result is not checked here.
        /// </summary>
        void SetLoginName(string loginName)
        {
            BridaRex.Utils.Logger.GetLogger().TraceMessage(
               "VPN_CLIENT_AREA",
               BridaRex.Utils.Logger.LogLevel.DEBUG,
               "SetLoginName() Name: {0}", loginName);

            PSCCGUIUtilsLib.ICCGUIConfig configObj = ndk.getObject("PSCCGUIUtils.Config") as PSCCGUIUtilsLib.ICCGUIConfig;
            if (configObj != null)
            {
                Action auxfunction = () =>
                {
                    configObj.SetConfigValue((int)BridaRex.Utils.Constants.ConfigValues.UserName, loginName);
                };
                BridaRex.Utils.COMUtils.CallMethod(auxfunction);
            }
        }

        /// <summary>
        /// Serialises logins on synchLogin, so only one LoginImpl runs at a time, and its nested
        /// retry runs inside the same hold. Because await cannot appear inside a lock, the work is
        /// synchronous and the method has no await. The caller's thread therefore does all the
        /// blocking, and the returned task is already complete when the caller gets it.
        /// </summary>
        private async Task<ResultOperations> Login(CancellationToken token, bool reentrancy = true)
        {
            BridaRex.Utils.Logger.GetLogger().TraceMessage(
                           "VPN_CLIENT_AREA",
                           BridaRex.Utils.Logger.LogLevel.TRACE,
                           "Login() Enter. Reentrancy {0}", reentrancy.ToString());

            ResultOperations res = new ResultOperations();

            lock (synchLogin)
            {
                try
                {
                    res = LoginImpl(token, reentrancy);
                }
                catch (Exception e)
                {
                    // LoginImpl already catches its own exceptions inside its try. Anything that
                    // reaches here is logged at ERROR level and marked failed, but ExtendedResult
                    // is not set.
                    res.Result = (uint)(UAOpResult.UA_OP_RES_FAILED);

                    BridaRex.Utils.Logger.GetLogger().TraceMessage(
                    "VPN_CLIENT_AREA",
                    BridaRex.Utils.Logger.LogLevel.ERROR,
                    "Login() Exception doing login. Exception trace {0}", e.ToString());
                }
            }

            return res;
        }
        /// <summary>
        /// Ends the SDK session through SDKUnifiedCall, using the stored sdkAccessToken. When no
        /// session is open, it does nothing and returns the fresh result. isLoggedIn and
        /// sdkAccessToken are cleared on success and on a NoAuth reply. On any other failure they
        /// are kept, so a later Relogin still sees the session as open.
        /// </summary>
        private async Task<ResultOperations> Logout(CancellationToken token, bool @async = true)
        {
            BridaRex.Utils.Logger.GetLogger().TraceMessage(
                           "VPN_CLIENT_AREA",
                           BridaRex.Utils.Logger.LogLevel.TRACE,
                           "Logout() Enter");

            ResultOperations res = new ResultOperations();

            if (token.IsCancellationRequested)
            {
                res.Result = (uint)UAOpResult.UA_OP_RES_CANCELED;
                res.ExtendedResult = "Task is cancelled by token source";
            }
            else
            {
                try
                {
                    if (isLoggedIn)
                    {
                        RPC.Vpn.LogoutResponse response = null;

                        try
                        {
                            response = await this.SDKUnifiedCall<RPC.Vpn.LogoutResponse, object>(async (mObject) =>
                            {
                                return await this.UnifiedSdkObject.LogoutAsync(this.sdkAccessToken).ConfigureAwait(false);
                            }, "Logout", GetSafeToken(), null, @async);
                        }
                        catch (Exception tex)
                        {
                            // A thrown call leaves response null, so the branch below overwrites
                            // this code with LOGOUT_FAILED or CANCELED. It keeps the exception
                            // text unless the call was cancelled.
                            res.Result = (uint)(UAOpResult.UA_OP_RES_LOGOUT_FAILED);
                            res.ExtendedResult = tex.ToString();
                        }

                        if (response != null)
                        {
                            res.ExtendedResult = String.Format("Logout Result: <{0}>, Error: <{1}>", response.Result, response.Message);
                            res.ResponseObject = response;
                            if (response.Result != global::UnifiedSDK.Core.Model.Enums.ResponseResult.Success)
                            {
                                res.Result = (uint)UAOpResult.UA_OP_RES_LOGOUT_FAILED;
                                // On service types above 1, an invalid-token reply is reported as
                                // UA_OP_RES_UNAUTHORIZED instead of LOGOUT_FAILED, which separates
                                // a rejected token from other logout failures.
                                if (IsTokenInvalid(response) && CurrentServiceVPNType > 1)
                                {
                                    res.Result = (uint)UAOpResult.UA_OP_RES_UNAUTHORIZED;
                                }

                                // On NoAuth the local session state is dropped just as on success,
                                // while Result keeps the failure code set above.
                                if (response.Result == global::UnifiedSDK.Core.Model.Enums.ResponseResult.NoAuth)
                                {
                                    // No authorized becomes no authenticated
                                    this.isLoggedIn = false;

                                    this.sdkAccessToken = String.Empty;
                                }

                            }
                            else
                            {
                                this.isLoggedIn = false;
                                this.sdkAccessToken = String.Empty;
                            }
                        }
                        else
                        {
                            if (token.IsCancellationRequested)
                            {
                                res.Result = (uint)UAOpResult.UA_OP_RES_CANCELED;
                                res.ExtendedResult = "Task is cancelled by token source";
                            }
                            else
                            {
                                res.Result = (uint)UAOpResult.UA_OP_RES_LOGOUT_FAILED;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    res.Result = (uint)UAOpResult.UA_OP_RES_LOGOUT_FAILED;
                    res.ExtendedResult = e.ToString();
                }
            }

            BridaRex.Utils.Logger.GetLogger().TraceMessage(
                           "VPN_CLIENT_AREA",
                           BridaRex.Utils.Logger.LogLevel.DEBUG,
                           "Logout(): Result: {0} Extended Result: <{1}>", res.Result, res.ExtendedResult);

            return res;
        }
        /// <summary>
        /// Logs out if a session is open, then logs in only if isLoggedIn is now false. If the
        /// logout fails and keeps the session, no login is tried. For example, a LOGOUT_FAILED
        /// reply other than NoAuth leaves isLoggedIn true, and Relogin returns that LOGOUT_FAILED.
        /// The result is null only when an exception escapes before either call assigns it, and
        /// such exceptions are logged at TRACE level only.
        /// </summary>
        private async Task<ResultOperations> Relogin(CancellationToken token)
        {
            BridaRex.Utils.Logger.GetLogger().TraceMessage(
                            "VPN_CLIENT_AREA",
                            BridaRex.Utils.Logger.LogLevel.TRACE,
                            "Relogin(): Enter");

            ResultOperations res = null;

            try
            {
                if (isLoggedIn)
                {
                    res = await Logout(token, true);
                }

                if (!isLoggedIn)
                {
                    res = await Login(token);
                }
            }
            catch (Exception e)
            {
                BridaRex.Utils.Logger.GetLogger().TraceMessage(
                          "VPN_CLIENT_AREA",
                          BridaRex.Utils.Logger.LogLevel.TRACE,
                          "Relogin(): Exception ocurred. Exception info: <{0}>", e.ToString());
            }
            BridaRex.Utils.Logger.GetLogger().TraceMessage(
                          "VPN_CLIENT_AREA",
                          BridaRex.Utils.Logger.LogLevel.TRACE,
                          "Relogin(): Exit");


            return res;
        }

        /// <summary>
        /// Fetches the WireGuard location list, logging in first if needed. It turns the list into
        /// an NDK list that starts with a DEFAULT_COUNTRY entry, and delivers the list and result
        /// code to every queued listener as one event. The list comes from the cache when the last
        /// online fetch is less than SECONDS_IN_DAY seconds old. On the outer call, an invalid
        /// token triggers Relogin and one recursive call with reentrancy false, and that recursive
        /// call sends the notification itself.
        /// </summary>
        private async Task GetCountriesAsync(CancellationToken token, ConcurrentQueue<NdkCoreApiLib.INDKListener> qListener, bool reentrancy = true, bool cancelled = false)
        {
            BridaRex.Utils.Logger.GetLogger().TraceMessage(
                          "VPN_CLIENT_AREA",
                          BridaRex.Utils.Logger.LogLevel.TRACE,
                          "GetCountriesAsync() Enter. Reentrancy {0}", reentrancy.ToString());

            ResultOperations res = new ResultOperations();
            // The NDK list is created up front so the notification at the end can attach it. It is
            // empty when the fetch fails, or null if ndk gives no list object.
            NdkCoreApiLib.INDKList countriesList = ndk.getObject("Ndk.List") as NdkCoreApiLib.INDKList;

            if (token.IsCancellationRequested)
            {
                res.Result = (uint)UAOpResult.UA_OP_RES_CANCELED;
                res.ExtendedResult = "Task is cancelled by token source";
            }
            else
            {
                try
                {
                    // When a session is already open, res is still the fresh instance, so the
                    // fetch goes ahead if that instance reads as UA_OP_RES_SUCCESS. When a login
                    // runs, its result decides, and a failed login's code is what listeners
                    // receive.
                    if (!isLoggedIn)
                    {
                        res = await Login(token);
                    }

                    if (res.Result == (uint)UAOpResult.UA_OP_RES_SUCCESS)
                    {
                        if (countriesList != null)
                        {
                            RPC.Vpn.GetLocationsResponse response = null;
                            bool useCached = false;

                            // The cache is used only when a list exists, a fetch time was
                            // recorded, and fewer than SECONDS_IN_DAY seconds have passed since
                            // it, in Unix seconds computed from DateTime.Now. For example, a list
                            // fetched at T and requested again at T+3600 is reused whenever 3600
                            // is below SECONDS_IN_DAY.
                            if (cachedCountriesList != null && prevTimestampGetCountriesList != 0
                                && BridaRex.Utils.TimeUtils.DateTimeToUnixTimestamp(DateTime.Now) - prevTimestampGetCountriesList < (long)BridaRex.Utils.TimeUtils.TIMER_DEFS.SECONDS_IN_DAY)
                            {
                                BridaRex.Utils.Logger.GetLogger().TraceMessage(
                                              "VPN_CLIENT_AREA",
                                              BridaRex.Utils.Logger.LogLevel.DEBUG,
                                              "GetCountriesAsync(): Use cached country list");
                                response = cachedCountriesList;
                                useCached = true;
                            }
                            else
                            {
                                RPC.Vpn.GetLocationsRequest request = new RPC.Vpn.GetLocationsRequest()
                                {
                                    AccessToken = this.sdkAccessToken,
                                    Protocol = UnifiedSDK.Core.Model.Enums.Protocol.Wireguard
                                };

                                BridaRex.Utils.Logger.GetLogger().TraceMessage(
                                              "VPN_CLIENT_AREA",
                                              BridaRex.Utils.Logger.LogLevel.DEBUG,
                                              "GetCountriesAsync() get online country list");
                                try
                                {
                                    response = await this.SDKUnifiedCall<RPC.Vpn.GetLocationsResponse, RPC.Vpn.GetLocationsRequest>(async (mObject) =>
                                    {
                                        return await this.UnifiedSdkObject.GetLocationsAsync(mObject as RPC.Vpn.GetLocationsRequest).ConfigureAwait(false);
                                    }, "GetCountries", GetSafeToken(), request);
                                }
                                catch (Exception tex)
                                {
                                    res.Result = (uint)UAOpResult.UA_OP_RES_GETCOUNTRIES_FAILED;
                                    res.ExtendedResult = tex.ToString();
                                }
                            }

                            if (response != null)
                            {
                                res.ExtendedResult = String.Format("GetCountries Result: <{0}>, Error: <{1}>", response.Result.ToString(), response.Message);
                                res.ResponseObject = response;
                                if (response.Result == global::UnifiedSDK.Core.Model.Enums.ResponseResult.Success)
                                {
                                    // On a cache hit, the cache is stored again unchanged. The
                                    // timestamp is refreshed only after an online fetch, so the
                                    // cache expires counting from the original fetch rather than
                                    // from each reuse.
                                    cachedCountriesList = response;
                                    if (!useCached)
                                    {
                                        prevTimestampGetCountriesList = BridaRex.Utils.TimeUtils.DateTimeToUnixTimestamp(DateTime.Now);
                                    }

                                    // When ndk supplies a map, the default entry is added before
                                    // any location. It uses the same keys as the location entries,
                                    // with an empty City and DEFAULT_COUNTRY as Iso, Description
                                    // and Name.
                                    NdkCoreApiLib.INDKStringMap defaultCountry = ndk.getObject("Ndk.StringMap") as NdkCoreApiLib.INDKStringMap;
                                    if (defaultCountry != null)
                                    {
                                        defaultCountry.SetElement("Iso", DEFAULT_COUNTRY);
                                        defaultCountry.SetElement("City", "");
                                        defaultCountry.SetElement("REFRESH_TOKEN", 100);
                                        defaultCountry.SetElement("Description", DEFAULT_COUNTRY);
                                        defaultCountry.SetElement("Name", DEFAULT_COUNTRY);
                                        countriesList.Add(defaultCountry);
                                    }

                                    string countryNames = string.Empty;
                                    // Names are joined only when logging is enabled, to build the
                                    // single debug line after the loop. The list entries are
                                    // filled either way.
                                    foreach (UnifiedSDK.Core.Model.Location country in response.Locations)
                                    {
                                        if (BridaRex.Utils.Logger.IsEnabled())
                                        {
                                            if (!string.IsNullOrEmpty(countryNames))
                                            {
                                                countryNames += ", ";
                                            }
                                            countryNames += country.Name;
                                        }

                                        // Each location gets a new NDK map. If ndk returns none,
                                        // that location is left out of the list without any log.
                                        NdkCoreApiLib.INDKStringMap mapCountry = ndk.getObject("Ndk.StringMap") as NdkCoreApiLib.INDKStringMap;
                                        if (mapCountry != null)
                                        {
                                            Action auxfunction = () =>
                                            {
                                                mapCountry.SetElement("Iso", country.Labels.Country);
                                                mapCountry.SetElement("City", country.Labels.City);
                                                mapCountry.SetElement("REFRESH_TOKEN", 100);
                                                mapCountry.SetElement("Description", country.Description);
                                                mapCountry.SetElement("Name", country.Name);
                                                countriesList.Add(mapCountry);
                                            };
                                            BridaRex.Utils.COMUtils.CallMethod(auxfunction);
                                        }
                                    }

                                    BridaRex.Utils.Logger.GetLogger().TraceMessage(
                                                  "VPN_CLIENT_AREA",
                                                  BridaRex.Utils.Logger.LogLevel.DEBUG,
                                                  "GetCountriesAsync() Countries returned {0}", countryNames);
                                }
                                else if (response.Result == global::UnifiedSDK.Core.Model.Enums.ResponseResult.Forbidden)
                                {
                                    res.Result = (uint)UAOpResult.UA_OP_RES_FORBIDDEN;
                                }
                                else
                                {
                                    res.Result = (uint)UAOpResult.UA_OP_RES_GETCOUNTRIES_FAILED;

                                    // Only invalid-token failures are retried. The outer call runs
                                    // Relogin, and if that succeeds it makes a nested call with
                                    // reentrancy false and returns. This call's own notification
                                    // is therefore skipped, and listeners get a single event. If
                                    // Relogin fails, the flow falls through and listeners receive
                                    // UA_OP_RES_GETCOUNTRIES_FAILED.
                                    if (IsTokenInvalid(response))
                                    {
                                        if (reentrancy)
                                        {
                                            ResultOperations reloginResult = await Relogin(token);
                                            if (reloginResult != null && reloginResult.Result == (uint)UAOpResult.UA_OP_RES_SUCCESS)
                                            {
                                                await GetCountriesAsync(token, qListener, false);
                                                return;
                                            }
                                        }
                                        else if (CurrentServiceVPNType > 1)
                                        {
                                            res.Result = (uint)UAOpResult.UA_OP_RES_UNAUTHORIZED;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                res.Result = (uint)UAOpResult.UA_OP_RES_GETCOUNTRIES_FAILED;
                            }
                        }
                        else if (token.IsCancellationRequested)
                        {
                            res.Result = (uint)UAOpResult.UA_OP_RES_CANCELED;
                            res.ExtendedResult = "Task is cancelled by token source";
                        }
                        else
                        {
                            res.Result = (uint)UAOpResult.UA_OP_RES_GETCOUNTRIES_FAILED;
                        }
                    }
                }
                catch (Exception e)
                {
                    res.Result = (uint)UAOpResult.UA_OP_RES_GETCOUNTRIES_FAILED;
                    res.ExtendedResult = e.ToString();
                }
            }

            // Listeners are notified after cancellation and failure as well as success. The map
            // carries the list, the numeric Result and ExtendedResult. If building the event
            // fails, no listener is notified. A failed Notify to one listener is logged, and the
            // remaining listeners still get the event.
            if (qListener != null && qListener.Count > 0)
            {
                NdkCoreApiLib.INDKEvent evtResult = ndk.getObject("Ndk.Event") as NdkCoreApiLib.INDKEvent;
                NdkCoreApiLib.INDKStringMap mapResult = ndk.getObject("Ndk.StringMap") as NdkCoreApiLib.INDKStringMap;

                if (evtResult != null && mapResult != null)
                {
                    Action auxfunction = () =>
                    {
                        mapResult.SetElement("Countries", countriesList);
                        mapResult.SetElement("Result", res.Result);
                        mapResult.SetElement("ExtendedResult", res.ExtendedResult);
                        evtResult.SetEventData(mapResult);
                    };
                    int hr = BridaRex.Utils.COMUtils.CallMethod(auxfunction);
                    if (BridaRex.Utils.COMUtils.SUCCEEDED(hr))
                    {
                        foreach (NdkCoreApiLib.INDKListener _listener in qListener)
                        {
                            Action auxfunction2 = () =>
                            {
                                _listener.Notify(evtResult);
                            };
                            hr = BridaRex.Utils.COMUtils.CallMethod(auxfunction2);
                            if (BridaRex.Utils.COMUtils.SUCCEEDED(hr))
                            {
                                BridaRex.Utils.Logger.GetLogger().TraceMessage(
                                  "VPN_CLIENT_AREA",
                                  BridaRex.Utils.Logger.LogLevel.DEBUG,
                                  "GetCountriesAsync(): Sended result to listener");
                            }
                            else
                            {
                                BridaRex.Utils.Logger.GetLogger().TraceMessage(
                                                  "VPN_CLIENT_AREA",
                                                  BridaRex.Utils.Logger.LogLevel.ERROR,
                                                  "GetCountriesAsync(): Error result to listener. HRESULT {0:x}", hr);
                            }
                        }
                    }
                    else
                    {
                        BridaRex.Utils.Logger.GetLogger().TraceMessage(
                           "VPN_CLIENT_AREA",
                           BridaRex.Utils.Logger.LogLevel.ERROR,
                           "GetCountriesAsync(): Error result to listener. HRESULT {0:x}", hr);
                    }
                }
            }

            BridaRex.Utils.Logger.GetLogger().TraceMessage(
                           "VPN_CLIENT_AREA",
                           BridaRex.Utils.Logger.LogLevel.DEBUG,
                           "GetCountriesAsync() Result: {0} Extended Result: <{1}>", res.Result, res.ExtendedResult);
        }


        /// <summary>
        /// Runs ActivateAsync to completion on the calling thread while holding taskLock, so calls
        /// through this wrapper do not overlap. Task.Wait throws OperationCanceledException when
        /// the token is cancelled and AggregateException when the task faults. Those and any other
        /// exception map to UA_OP_RES_BADSTATE without a message.
        /// </summary>
        private ResultOperations ActivateSyncWrapper(object vOptions)
        {
            ResultOperations result = new ResultOperations();
            lock (this.taskLock)
            {
                try
                {
                    System.Threading.Tasks.Task<ResultOperations> t = this.ActivateAsync(GetSafeToken(), null, vOptions, true);
                    t.Wait(GetSafeToken());
                    result = t.Result;
                }
                catch (Exception)
                {
                    result.Result = (uint)UAOpResult.UA_OP_RES_BADSTATE;
                }
            }
            return result;
        }

        /// <summary>
        /// Decides whether the user must log in again, and sends that boolean to each queued
        /// listener. Only service types above 1 are checked, and a cancelled call skips the check.
        /// With a session open, the REST traffic query is tried first, and cached traffic info is
        /// the fallback. Without a session, a login attempt that ends in UA_OP_RES_UNAUTHORIZED
        /// means a login is required.
        /// </summary>
        public async Task LoginIsRequiredWrapper(ConcurrentQueue<NdkCoreApiLib.INDKListener> qListener, bool cancelled = false)
        {

            BridaRex.Utils.Logger.GetLogger().TraceMessage(
                          "VPN_CLIENT_AREA",
                          BridaRex.Utils.Logger.LogLevel.TRACE,
                          "LoginIsRequiredWrapper(): Enter");

            // Starts as false, and listeners also receive false when anything below throws,
            // because the empty catch leaves it unchanged.
            bool result = false;

            if (CurrentServiceVPNType > 1 && !cancelled)
            {
                try
                {
                    if (isLoggedIn)
                    {
                        RPC.Vpn.GetRemainingTrafficResponse response = null;
                        //Get traffic from rest api
                        response = await GetTrafficByRestAPI(this.sdkAccessToken);
                        // A null REST answer falls back to cacheTrafInfo. GetTrafficInfoAsync is
                        // called with no listener queue, only to fill that cache when it is empty.
                        // If the cache is still null afterwards, the result stays false.
                        if (response == null)
                        {
                            if (cacheTrafInfo == null)
                            {
                                await GetTrafficInfoAsync(GetSafeToken(), null, true);
                            }
                            response = cacheTrafInfo;
                        }

                        if (response != null)
                        {
                            BridaRex.Utils.Logger.GetLogger().TraceMessage(
                                     "VPN_CLIENT_AREA",
                                     BridaRex.Utils.Logger.LogLevel.DEBUG,
                                     "LoginIsRequiredWrapper(): Cache traffic info Result: <{0}>, Error: <{1}> ", response.Result.ToString(),
                                     response.Message);

                            // The decision is made from response, which is the REST answer when
                            // there is one and the cached traffic info otherwise.
                            result = IsTokenInvalid(response);
                        }
                    }
                    else
                    {
                        ResultOperations resultLogin = await Login(GetSafeToken());
                        // True only for an unauthorized login on a type above 1. A login that
                        // fails for any other reason, such as a disabled module or a platform
                        // outage, reports false.
                        result = (resultLogin.Result == (uint)UAOpResult.UA_OP_RES_UNAUTHORIZED && CurrentServiceVPNType > 1);
                    }
                }
                catch (Exception)
                {

                }
            }
            else
            {
                BridaRex.Utils.Logger.GetLogger().TraceMessage(
                                      "VPN_CLIENT_AREA",
                                      BridaRex.Utils.Logger.LogLevel.DEBUG,
                                      "LoginIsRequiredWrapper(): VPN type is Free");
            }

            // The boolean itself is the event data. As in GetCountriesAsync, a failed Notify is
            // logged and the loop moves on to the remaining listeners.
            if (qListener != null && qListener.Count > 0)
            {
                NdkCoreApiLib.INDKEvent evtResult = ndk.getObject("Ndk.Event") as NdkCoreApiLib.INDKEvent;

                if (evtResult != null)
                {
                    Action auxfunction = () =>
                    {
                        evtResult.SetEventData(result);
                    };
                    int hr = BridaRex.Utils.COMUtils.CallMethod(auxfunction);
                    if (BridaRex.Utils.COMUtils.SUCCEEDED(hr))
                    {
                        foreach (NdkCoreApiLib.INDKListener _listener in qListener)
                        {
                            Action auxfunction2 = () =>
                            {
                                _listener.Notify(evtResult);
                            };
                            hr = BridaRex.Utils.COMUtils.CallMethod(auxfunction2);
                            if (BridaRex.Utils.COMUtils.SUCCEEDED(hr))
                            {
                                BridaRex.Utils.Logger.GetLogger().TraceMessage(
                                  "VPN_CLIENT_AREA",
                                  BridaRex.Utils.Logger.LogLevel.DEBUG,
                                  "LoginIsRequiredWrapper(): Sended result to listener");
                            }
                            else
                            {
                                BridaRex.Utils.Logger.GetLogger().TraceMessage(
                                                  "VPN_CLIENT_AREA",
                                                  BridaRex.Utils.Logger.LogLevel.ERROR,
                                                  "LoginIsRequiredWrapper(): Error result to listener. HRESULT {0:x}", hr);
                            }
                        }
                    }
                    else
                    {
                        BridaRex.Utils.Logger.GetLogger().TraceMessage(
                           "VPN_CLIENT_AREA",
                           BridaRex.Utils.Logger.LogLevel.ERROR,
                           "LoginIsRequiredWrapper(): Error result to listener. HRESULT {0:x}", hr);
                    }

                }
            }

            BridaRex.Utils.Logger.GetLogger().TraceMessage(
                           "VPN_CLIENT_AREA",
                           BridaRex.Utils.Logger.LogLevel.DEBUG,
                           "LoginIsRequiredWrapper(): Exit with {0}", result);
        }

    }
}
