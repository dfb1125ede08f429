/*
 * Holds the inputs for a connect operation: server URI, token, user name, password, public key and
 * bridge node URIs. Every property is get-only and fixed by the constructor, so an instance cannot
 * change after creation.
 */
using Backend.UserApi.Mappers;
using System;
using System.Collections.ObjectModel;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры операции подключения к виртуальному узлу доступа.
    /// </summary>
    public class WireguardConnectParams
    {
        /// <summary>
        /// No argument is checked, so nulls are stored as given. personalBridgeNodes keeps the
        /// caller's collection reference rather than a copy.
        /// </summary>
        public WireguardConnectParams(Uri server, string accessToken, string userName, string pswd, string publicKey, ReadOnlyCollection<Uri> personalBridgeNodes)
        {
            AccessToken = accessToken;
            Server = server;
            PublicKey = publicKey;
            UserName = userName;
            Password = pswd;
            PersonalBridgeNodes = personalBridgeNodes;
        }

        public string AccessToken { get; }
        public Uri Server { get; }
        public string PublicKey { get; }
        public string UserName { get; }
        public string Password { get; }
        public ReadOnlyCollection<Uri> PersonalBridgeNodes { get; }

        /// <summary>
        /// Expression-bodied, so each read creates a new mapper instance, and none is cached or
        /// shared.
        /// </summary>
        internal static WireguardConnectResponseMapper ResponseMapper => new WireguardConnectResponseMapper();
    }
}
