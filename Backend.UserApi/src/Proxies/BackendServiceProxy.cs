/*
 * Builds and sends requests to the backend: user endpoints resolved against
 * HttpClientManager.CurrentBaseUri, WireGuard endpoints resolved against a per-call server, and
 * remote files addressed through PathHelper. Most user methods gather query parameters by
 * reflecting over properties marked with ParamNameAttribute, append a per-call nocache value, then
 * hand the HTTP task to Execute with the mapper of the params type. WireGuard calls serialize a
 * body, time the round trip with a Stopwatch and pass the elapsed time to their mapper. The only
 * shared state is the optional logger set by RegisterLogger; until then nothing is logged.
 */
using Backend.UserApi.Parameters;
using Backend.UserApi.Responses;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Misc;
using Backend.UserApi.Mappers;
using Backend.UserApi.Model.Nodes;
using Microsoft.Extensions.Logging;
using Backend.UserApi.RemoteFiles;

namespace Backend.UserApi.Proxies
{
    internal static class BackendServiceProxy
    {
        private const string LoginPath = "user/login";
        private const string LogoutPath = "user/logout";
        private const string VerifyPath = "user/verify";
        private const string CredentialsPath = "user/credentials";
        private const string CountersPath = "user/counters";
        private const string IsVpnConnectedPath = "user/isVpn";
        private const string UserConfigPath = "user/config";
        private const string RemainingTrafficPath = "user/remainingTraffic";
        private const string RemoteConfigPath = "user/remoteConfig";
        private const string PurchasePath = "user/purchase";
        private const string CurrentUserPath = "user/current";
        private const string ProvidePath = "user/provide";
        private const string FeedbackPath = "user/feedback";
        private const string LocationsPath = "user/locations";
        private const string WireguardConnectPath = "wireguard/connect";
        private const string WireguardUpdatePath = "wireguard/update";
        private const string WireguardWatchPath = "wireguard/watch";
        private const string WireguardDisconnectPath = "wireguard/disconnect";

        /// <summary>
        /// Null until RegisterLogger runs with a non-null factory; every log call uses ?. so a null
        /// logger silently skips logging.
        /// </summary>
        private static ILogger? logger;

        internal static void RegisterLogger(ILoggerFactory factory)
        {
            // A null factory leaves the logger null. The category is the full type name, with the
            // bare class name as a fallback when FullName is null.
            logger = factory?.CreateLogger(typeof(BackendServiceProxy).FullName ?? nameof(BackendServiceProxy));
        }

        #region Server API
        /// <summary>
        /// Awaited rather than returning the task directly, because the using-declared form content
        /// must stay alive until the POST completes; returning early would dispose the body while
        /// it is still being sent.
        /// </summary>
        internal static async Task<LoginResponse> LoginAsync(LoginParams parameters, CancellationToken token)
        {
            var uri = new Uri(HttpClientManager.CurrentBaseUri, LoginPath);
            logger?.LogDebug($"Sending request: {{Uri}}", uri);

            using var content = new FormUrlEncodedContent(parameters.SerializeRequest());
            return await HttpClientManager.PostAsync(uri, content, token)
                .Execute<LoginResponse>(uri, LoginParams.ResponseMapper)
                .ConfigureAwait(false);
        }

        internal static Task<LogoutResponse> LogoutAsync(LogoutParams parameters, CancellationToken token)
        {
            var getParameters = GetObjectParams(parameters);
            // DateTime.Now.Ticks changes on every call, so two calls with equal parameters still
            // produce different URLs.
            getParameters.Add(new QueryKeyValue("nocache", DateTime.Now.Ticks));

            var uri = new Uri(HttpClientManager.CurrentBaseUri, LogoutPath).BuildUrlParameters(getParameters.ToArray());
            // Only scheme, host and path are logged; GetLeftPart drops the query string, which
            // carries the reflected parameters such as an access token.
            logger?.LogDebug($"Sending request: {{Uri}}", uri.GetLeftPart(UriPartial.Path));

            // The access token goes both into the query (through GetObjectParams) and into
            // GetAsync as a separate argument.
            return HttpClientManager.GetAsync(uri, parameters.AccessToken, token)
                .Execute<LogoutResponse>(uri, LogoutParams.ResponseMapper);
        }

        internal static Task<VerifyResponse> VerifyAsync(VerifyParams parameters, CancellationToken token)
        {
            var getParameters = GetObjectParams(parameters);
            getParameters.Add(new QueryKeyValue("nocache", DateTime.Now.Ticks));
            var uri = new Uri(HttpClientManager.CurrentBaseUri, VerifyPath).BuildUrlParameters(getParameters.ToArray());
            logger?.LogDebug($"Sending request: {{Uri}}", uri.GetLeftPart(UriPartial.Path));

            // Sends string.Empty where other calls pass an access token.
            return HttpClientManager.GetAsync(uri, string.Empty, token)
                .Execute<VerifyResponse>(uri, VerifyParams.ResponseMapper);
        }

        internal static Task<CredentialsResponse> CredentialsAsync(CredentialsParams parameters, CancellationToken token)
        {
            var getParameters = GetObjectParams(parameters);
            getParameters.Add(new QueryKeyValue("nocache", DateTime.Now.Ticks));
            var uri = new Uri(HttpClientManager.CurrentBaseUri, CredentialsPath).BuildUrlParameters(getParameters.ToArray());
            logger?.LogDebug($"Sending request: {{Uri}}", uri.GetLeftPart(UriPartial.Path));

            return HttpClientManager.GetAsync(uri, parameters.AccessToken, token)
                .Execute<CredentialsResponse>(uri, CredentialsParams.ResponseMapper);
        }

        internal static Task<CountersResponse> CountersAsync(CountersParams parameters, CancellationToken token)
        {
            var getParameters = GetObjectParams(parameters);
            getParameters.Add(new QueryKeyValue("nocache", DateTime.Now.Ticks));
            var uri = new Uri(HttpClientManager.CurrentBaseUri, CountersPath).BuildUrlParameters(getParameters.ToArray());
            logger?.LogDebug($"Sending request: {{Uri}}", uri.GetLeftPart(UriPartial.Path));

            return HttpClientManager.GetAsync(uri, parameters.AccessToken, token)
                .Execute<CountersResponse>(uri, CountersParams.ResponseMapper);
        }

        internal static Task<IsVpnResponse> IsVpnAsync(CancellationToken token)
        {
            // Uses AddParameter directly because there is no params object to reflect over.
            // Nocache is the only query value here, so the full URI is logged.
            var uri = new Uri(HttpClientManager.CurrentBaseUri, IsVpnConnectedPath).AddParameter("nocache", DateTime.Now.Ticks);
            logger?.LogDebug($"Sending request: {{Uri}}", uri);

            return HttpClientManager.GetAsync(uri, string.Empty, token)
                .Execute<IsVpnResponse>(uri, new IsVpnResponseMapper());
        }

        internal static Task<ConfigResponse> ConfigAsync(CancellationToken token)
        {
            var uri = new Uri(HttpClientManager.CurrentBaseUri, UserConfigPath).AddParameter("nocache", DateTime.Now.Ticks);
            logger?.LogDebug($"Sending request: {{Uri}}", uri);

            return HttpClientManager.GetAsync(uri, string.Empty, token)
               .Execute<ConfigResponse>(uri, new ConfigResponseMapper());
        }

        internal static Task<RemainingTrafficResponse> RemainingTrafficAsync(RemainingTrafficParams parameters, CancellationToken token)
        {
            var getParameters = GetObjectParams(parameters);
            getParameters.Add(new QueryKeyValue("nocache", DateTime.Now.Ticks));
            var uri = new Uri(HttpClientManager.CurrentBaseUri, RemainingTrafficPath).BuildUrlParameters(getParameters.ToArray());
            logger?.LogDebug($"Sending request: {{Uri}}", uri.GetLeftPart(UriPartial.Path));

            return HttpClientManager.GetAsync(uri, parameters.AccessToken, token)
                .Execute<RemainingTrafficResponse>(uri, RemainingTrafficParams.ResponseMapper);
        }

        [Obsolete("This method is no longer supported and will be removed in one of the future releases.")]
        internal static Task<RemoteConfigResponse> RemoteConfigAsync(RemoteConfigParams parameters, CancellationToken token)
        {
            // Query order is the reflected properties first, then device_type=windows, then
            // nocache.
            var getParameters = GetObjectParams(parameters);

            var extraParams = new List<QueryKeyValue>
            {
                new QueryKeyValue("device_type", "windows"),
                new QueryKeyValue("nocache", DateTime.Now.Ticks)
            };

            getParameters.AddRange(extraParams);

            var uri = new Uri(HttpClientManager.CurrentBaseUri, RemoteConfigPath).BuildUrlParameters(getParameters.ToArray());
            logger?.LogDebug($"Sending request: {{Uri}}", uri.GetLeftPart(UriPartial.Path));

            return HttpClientManager.GetAsync(uri, parameters.AccessToken, token)
                .Execute<RemoteConfigResponse>(uri, RemoteConfigParams.ResponseMapper);
        }

        internal static Task<PurchaseResponse> PurchaseAsync(PurchaseParams parameters, CancellationToken token)
        {
            var getParameters = GetObjectParams(parameters);
            getParameters.Add(new QueryKeyValue("nocache", DateTime.Now.Ticks));
            var uri = new Uri(HttpClientManager.CurrentBaseUri, PurchasePath).BuildUrlParameters(getParameters.ToArray());
            logger?.LogDebug($"Sending request: {{Uri}}", uri.GetLeftPart(UriPartial.Path));

            // A POST with no body: every value, including nocache, travels in the query string,
            // and the access token goes to PostAsync separately.
            return HttpClientManager.PostAsync(uri, parameters.AccessToken, token)
                .Execute<PurchaseResponse>(uri, PurchaseParams.ResponseMapper);
        }

        internal static Task<CurrentResponse> CurrentAsync(CurrentParams parameters, CancellationToken token)
        {
            var getParameters = GetObjectParams(parameters);
            getParameters.Add(new QueryKeyValue("nocache", DateTime.Now.Ticks));
            var uri = new Uri(HttpClientManager.CurrentBaseUri, CurrentUserPath).BuildUrlParameters(getParameters.ToArray());
            logger?.LogDebug($"Sending request: {{Uri}}", uri.GetLeftPart(UriPartial.Path));

            return HttpClientManager.GetAsync(uri, parameters.AccessToken, token)
                .Execute<CurrentResponse>(uri, CurrentParams.ResponseMapper);
        }

        internal static Task<ProvideResponse> ProvideAsync(ProvideParams parameters, CancellationToken token)
        {
            var getParameters = GetObjectParams(parameters);

            // Node-specific keys go after nocache, so the query order is object properties,
            // nocache, then location keys. For a node that is not a VpnCustomLocation, only
            // nocache is added.
            var nodeParams = GetNodeExtraParams(parameters.VpnNode);
            var extraParams = new List<QueryKeyValue> { new QueryKeyValue("nocache", DateTime.Now.Ticks) };
            extraParams.AddRange(nodeParams);

            getParameters.AddRange(extraParams);

            var uri = new Uri(HttpClientManager.CurrentBaseUri, ProvidePath).BuildUrlParameters(getParameters.ToArray());
            logger?.LogDebug($"Sending request: {{Uri}}", uri.GetLeftPart(UriPartial.Path));

            return HttpClientManager.GetAsync(uri, parameters.AccessToken, token)
                .Execute<ProvideResponse>(uri, ProvideParams.ResponseMapper);
        }

        internal static Task<BypassDomainsResponse> BypassDomainsAsync(BypassDomainsParams parameters, CancellationToken token)
        {
            // Addresses a remote file instead of a CurrentBaseUri endpoint, and calls the GetAsync
            // overload without a token argument. Only the file kind string differs from
            // NetworkRulesAsync.
            var uri = PathHelper.CreateRemoteFileUri(parameters.CarrierId, parameters.ServerName, "bpl", parameters.Hash);
            logger?.LogDebug($"Sending request: {{Uri}}", uri);

            return HttpClientManager.GetAsync(uri, token)
                .Execute<BypassDomainsResponse>(uri, BypassDomainsParams.ResponseMapper);
        }

        internal static async Task<WireguardConnectResponse> WireguardConnectAsync(WireguardConnectParams parameters,
            CancellationToken token)
        {
            // Started before the URI and body are built, so the elapsed time covers serialization
            // and the POST but not the mapping that follows.
            var sw = Stopwatch.StartNew();

            // Resolved against the server carried in the params rather than CurrentBaseUri, so
            // each WireGuard call can target a different host.
            var uri = new Uri(parameters.Server, WireguardConnectPath);

            using var content = new StringContent(parameters.SerializeRequest());
            logger?.LogDebug($"Sending request: {{Uri}}", uri);
            var raw = await HttpClientManager.PostWithAddressAsync(uri, content, token).ConfigureAwait(false);

            sw.Stop();
            // The mapper receives the raw response plus the measured duration; the status code is
            // not checked here, and the mapper handles the result.
            return await WireguardConnectParams.ResponseMapper.FromResponse(raw, sw.Elapsed).ConfigureAwait(false);
        }

        internal static async Task<WireguardUpdateResponse> WireguardUpdateAsync(WireguardSessionParams parameters,
            CancellationToken token)
        {
            var sw = Stopwatch.StartNew();

            var uri = new Uri(parameters.Server, WireguardUpdatePath);

            using var content = new StringContent(parameters.SerializeRequest());
            logger?.LogDebug($"Sending request: {{Uri}}", uri);
            var raw = await HttpClientManager.PostWithAddressAsync(uri, content, token).ConfigureAwait(false);

            sw.Stop();
            return await WireguardSessionParams.ResponseMapper.FromResponse(raw, sw.Elapsed).ConfigureAwait(false);
        }

        internal static async Task<WireguardWatchResponse> WireguardWatchAsync(WireguardWatchParams parameters,
            CancellationToken token)
        {
            var sw = Stopwatch.StartNew();

            var uri = new Uri(parameters.Server, WireguardWatchPath);

            using var content = new StringContent(parameters.SerializeRequest());
            logger?.LogDebug($"Sending request: {{Uri}}", uri);
            var raw = await HttpClientManager.PostWithAddressAsync(uri, content, token).ConfigureAwait(false);

            sw.Stop();
            return await WireguardWatchParams.ResponseMapper.FromResponse(raw, sw.Elapsed).ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike the other WireGuard calls, there is no timing and no mapper.
        /// </summary>
        internal static async Task<bool> WireguardDisconnectAsync(WireguardSessionParams parameters,
            CancellationToken token)
        {
            var uri = new Uri(parameters.Server, WireguardDisconnectPath);

            using var content = new StringContent(parameters.SerializeRequest());
            logger?.LogDebug($"Sending request: {{Uri}}", uri);
            var raw = await HttpClientManager.PostWithAddressAsync(uri, content, token).ConfigureAwait(false);

            // The body is read but not used. The method returns true whenever the POST and the
            // read complete without throwing, whatever the status code.
            var result = await raw.Content.ReadAsStringAsync(token).ConfigureAwait(false);
            return true;
        }

        internal static async Task<bool> SendReportingEvent(ReportingParams parameters, CancellationToken token)
        {
            // The params object supplies both the URI and a ready-made content, so nothing is
            // serialized here. The debug line is written only after the POST returns.
            var result = await HttpClientManager.PostWithAddressAsync(parameters.RequestUri, parameters.Content,
                token).ConfigureAwait(false);

            logger?.LogDebug($"Sending request: {{RequestUri}}", parameters.RequestUri);
            // Reports success through the status code alone; the body is not read.
            return result.IsSuccessStatusCode;
        }

        #endregion

        #region Remote files API

        internal static Task<NetworkRulesResponse> NetworkRulesAsync(NetworkRulesParams parameters,
            CancellationToken token)
        {
            // Same remote-file scheme as BypassDomainsAsync, with the server taken from
            // ServerAddress and a different file kind string.
            var uri = PathHelper.CreateRemoteFileUri(parameters.CarrierId, parameters.ServerAddress, "cnl", parameters.Hash);

            logger?.LogDebug($"Sending request: {{Uri}}", uri);

            return HttpClientManager.GetAsync(uri, token)
                .Execute<NetworkRulesResponse>(uri, NetworkRulesParams.ResponseMapper);
        }
        #endregion

        #region Common

        internal static Task<FeedbackResponse> FeedbackAsync(FeedbackParams parameters, CancellationToken token)
        {
            // No nocache value is appended here or in LocationsAsync, so equal parameters give
            // identical URLs.
            var getParameters = GetObjectParams(parameters);
            var uri = new Uri(HttpClientManager.CurrentBaseUri, FeedbackPath).BuildUrlParameters(getParameters.ToArray());
            logger?.LogDebug($"Sending request: {{Uri}}", uri.GetLeftPart(UriPartial.Path));

            // POST with an empty body; the feedback values travel only in the query string.
            return HttpClientManager.PostAsync(uri, parameters.AccessToken, token)
                .Execute<FeedbackResponse>(uri, FeedbackParams.ResponseMapper);
        }

        internal static Task<LocationsResponse> LocationsAsync(LocationsParams parameters, CancellationToken token)
        {
            var getParameters = GetObjectParams(parameters);
            var uri = new Uri(HttpClientManager.CurrentBaseUri, LocationsPath).BuildUrlParameters(getParameters.ToArray());
            logger?.LogDebug($"Sending request: {{Uri}}", uri.GetLeftPart(UriPartial.Path));

            return HttpClientManager.GetAsync(uri, parameters.AccessToken, token)
                .Execute<LocationsResponse>(uri, parameters.ResponseMapper);
        }

        private static List<QueryKeyValue> GetNodeExtraParams(VpnNode vpnNode)
        {
            var extraParams = new List<QueryKeyValue>();
            // Only a VpnCustomLocation adds keys; any other node, including null, falls through to
            // the empty list.
            if (vpnNode is VpnCustomLocation customLocation)
            {
                extraParams.Add(new QueryKeyValue("location", customLocation.ServerRepresentation));
                // The two proxy keys are mutually exclusive, and proxy_optimal wins. For example,
                // ProxyOptimal true with ProxyLocation "x" adds location and proxy_optimal=true
                // only; ProxyOptimal false with an empty ProxyLocation adds location alone.
                if (customLocation.ProxyOptimal)
                {
                    extraParams.Add(new QueryKeyValue("proxy_optimal", customLocation.ProxyOptimal));
                }
                else if (!string.IsNullOrEmpty(customLocation.ProxyLocation))
                {
                    extraParams.Add(new QueryKeyValue("proxy_location", customLocation.ProxyLocation));
                }
                return extraParams;
            }

            return extraParams;
        }

        private static List<QueryKeyValue> GetObjectParams(object obj)
        {
            // GetProperties() returns public properties only, so the internal static
            // ResponseMapper is never included. Reflection does not promise any property order, so
            // the query key order follows whatever order the runtime returns.
            var properties = obj.GetType().GetProperties()
                .Where(prop => prop.IsDefined(typeof(ParamNameAttribute)));

            var parameters = new List<QueryKeyValue>();

            foreach (var property in properties)
            {
                // Cannot be null, because the filter above kept only properties where the
                // attribute is defined.
                var paramNameAttribute = property.GetCustomAttribute<ParamNameAttribute>();
                // The value is passed as an object and may be null. For CountersParams("t", "u")
                // the list becomes access_token=t and username=u.
                parameters.Add(new QueryKeyValue(paramNameAttribute.ParamName, property.GetValue(obj)));
            }

            return parameters;
        }
        #endregion
    }
}
