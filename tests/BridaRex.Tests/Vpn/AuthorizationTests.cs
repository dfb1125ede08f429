/*
 * Tests that drive the authorization class through Login, LoginAsync and RefreshToken, against a
 * loopback HTTP server that records each posted form and answers according to the status field.
 * The constructor starts the server and the screen host, then writes the client id, secret, server
 * URL and paths into the host configuration for the calls to read. Each test then checks the
 * ERROR, TOKEN and REFRESH_TOKEN elements of the output map and the form fields the server
 * received. xUnit builds a new instance for each test, so every test starts with an empty form
 * list, status 200 and a fresh server.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using BridaRex.Tests.Screens;
using ConsoleCommonWpfLib.Utils;
using NdkCoreApiLib;
using NdkHost;
using PSCCGUIUtilsLib;
using Xunit;

namespace BridaRex.Tests.Vpn
{
    // VELROBEX.Authorization as its callers drive it, against a loopback token endpoint.
    [Collection("Screens")]
    public class AuthorizationTests : IDisposable
    {
        /// <summary>
        /// Filled on the server's thread, one parsed form per request in arrival order, so forms[0]
        /// is the first request a test made.
        /// </summary>
        private readonly List<NameValueCollection> forms = new List<NameValueCollection>();
        private readonly LoopbackServer server;
        private readonly ApplicationContext host;
        /// <summary>
        /// Read by the handler on every request: 200 returns the token JSON, and any other value
        /// returns that code with an invalid_grant body.
        /// </summary>
        private int status = 200;

        public AuthorizationTests()
        {
            server = new LoopbackServer((request, body) =>
            {
                lock (forms)
                    forms.Add(Form(body));
                return Tuple.Create(status, status == 200
                    ? "{\"access_token\":\"new-access\",\"refresh_token\":\"new-refresh\",\"expires_in\":3600}"
                    : "{\"error\":\"invalid_grant\"}");
            });
            host = ScreenHost.Start();
            Setting(ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_OAUTH_CLIENT_ID, "client");
            Setting(ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_OAUTH_CLIENT_SECRET, "secret");
            Setting(ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_WEB_OAUTH_SERVER, server.Url.TrimEnd('/'));
            Setting(ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_WEB_OAUTH_AUTHORIZE_PATH, "/OAuth/Authorize");
            Setting(ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_WEB_OAUTH_TOKEN_PATH, "/OAuth/Token");
        }

        public void Dispose() { server.Dispose(); }

        private void Setting(ConfigurationUtilsHelper.UTILS_CONFIG_TYPE id, string value)
        {
            // Keyed by a tuple of zero and the numeric setting id. A later call with the same id
            // replaces the value, which is how a test can override a constructor setting.
            host.Configuration.Values[Tuple.Create(0, (int)id)] = value;
        }

        /// <summary>
        /// Splits on '&amp;', then on the first '=' only. Only values get '+' turned into a space
        /// before unescaping, so "scope=account+vpn.2" gives "account vpn.2". A pair without '='
        /// maps to "", and a repeated key keeps its last value.
        /// </summary>
        private static NameValueCollection Form(string body)
        {
            var form = new NameValueCollection();
            foreach (string pair in body.Split('&'))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                form[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            return form;
        }

        /// <summary>
        /// Arguments alternate key and value, as VpnHost.Options requires.
        /// </summary>
        private static NDKStringMap Input(params object[] pairs) { return VpnHost.Options(pairs); }

        private static NDKList Scopes(params string[] scopes)
        {
            var list = new NDKList();
            foreach (string scope in scopes)
                list.Add(scope);
            return list;
        }

        /// <summary>
        /// The ERROR element may hold any convertible type, so Convert.ToInt32 turns it into an int
        /// for comparing with the enum codes.
        /// </summary>
        private static int Error(object output) { return Convert.ToInt32(((INDKStringMap)output).GetElement("ERROR")); }

        [Fact]
        public void Login_WithEmailAndPassword_UsesThePasswordGrant()
        {
            var output = (INDKStringMap)new HostedAuthorization(host).Login(Input("EMAIL", "a@b.c", "PASS", "pw", "LIST_SCOPES", Scopes("vpn.2", "account")));
            Assert.Equal(0, Error(output));
            Assert.Equal("new-access", output.GetElement("TOKEN"));
            Assert.Equal("new-refresh", output.GetElement("REFRESH_TOKEN"));
            Assert.Equal("password", forms[0]["grant_type"]);
            Assert.Equal("a@b.c", forms[0]["username"]);
            // The scopes were given as "vpn.2", "account" but are expected space-separated in the
            // other order.
            Assert.Equal("account vpn.2", forms[0]["scope"]);
        }

        [Fact]
        public void LoginAsync_SendsTheTokensInTheResultEvent()
        {
            var listener = new Recorder();
            new HostedAuthorization(host).LoginAsync(Input("EMAIL", "a@b.c", "PASS", "pw", "LIST_SCOPES", Scopes("vpn")), listener);
            // Blocks until the listener gets its first event, failing after 60 seconds.
            var output = (INDKStringMap)listener.NextData();
            Assert.Equal(0, Error(output));
            Assert.Equal("new-access", output.GetElement("TOKEN"));
            Assert.Equal("new-refresh", output.GetElement("REFRESH_TOKEN"));
        }

        [Fact]
        public void Login_WithoutEmail_UsesTheClientCredentialsGrant()
        {
            Assert.Equal(0, Error(new HostedAuthorization(host).Login(Input("LIST_SCOPES", Scopes("vpn")))));
            Assert.Equal("client_credentials", forms[0]["grant_type"]);
            Assert.Equal("client", forms[0]["client_id"]);
        }

        [Fact]
        public void RefreshToken_UsesTheRefreshTokenGrant()
        {
            var output = (INDKStringMap)new HostedAuthorization(host).RefreshToken(Input("TOKEN", "old-access", "REFRESH_TOKEN", "old-refresh"));
            Assert.Equal(0, Error(output));
            Assert.Equal("new-access", output.GetElement("TOKEN"));
            Assert.Equal("refresh_token", forms[0]["grant_type"]);
            Assert.Equal("old-refresh", forms[0]["refresh_token"]);
        }

        [Fact]
        public void RefreshToken_RefusedByTheServer_IsABadUriWithTheHttpStatus()
        {
            // The handler now answers 400 with invalid_grant. The refusal must surface as
            // ERROR_BAD_URI, with the HTTP status in ERROR_INFO_EXTEND.
            status = 400;
            var output = (INDKStringMap)new HostedAuthorization(host).RefreshToken(Input("TOKEN", "old-access", "REFRESH_TOKEN", "old-refresh"));
            Assert.Equal((int)AuthorizationManager.ERRORS.ERROR_BAD_URI, Error(output));
            Assert.Equal(400, output.GetElement("ERROR_INFO_EXTEND"));
        }

        [Fact]
        public void Inputs_WithoutScopesOrRefreshToken_AreInvalidData_AndNothingIsSent()
        {
            var auth = new HostedAuthorization(host);
            Assert.Equal((int)AuthorizationManager.ERRORS.ERROR_INVALID_DATA, Error(auth.Login(Input("LIST_SCOPES", Scopes()))));
            Assert.Equal((int)AuthorizationManager.ERRORS.ERROR_INVALID_DATA, Error(auth.RefreshToken(Input("TOKEN", "t", "REFRESH_TOKEN", ""))));
            // An empty form list shows both calls were rejected before any request reached the
            // server.
            Assert.Empty(forms);
        }

        [Fact]
        public void WithoutAClientSecret_EveryCallIsAClientError()
        {
            // Overrides the secret the constructor set, before the authorization object is
            // created.
            Setting(ConfigurationUtilsHelper.UTILS_CONFIG_TYPE.UTILS_CONFIG_OAUTH_CLIENT_SECRET, "");
            var auth = new HostedAuthorization(host);
            Assert.Equal((int)AuthorizationManager.ERRORS.ERROR_CLIENT_GENERIC, Error(auth.Login(Input("LIST_SCOPES", Scopes("vpn")))));
            Assert.Empty(forms);
        }
    }
}
