/*
 * Holds the read-only inputs for a session request: server URI, token, user name, password and
 * session id, all set once in the constructor.
 */
using Backend.UserApi.Mappers;
using System;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры операции получения информации о сессии подключения к виртуальному узлу доступа.
    /// </summary>
    public class WireguardSessionParams
    {
        /// <summary>
        /// Arguments are stored without any checks, and the pswd argument becomes Password.
        /// </summary>
        public WireguardSessionParams(Uri server, string accessToken, string userName, string pswd, string sessionId)
        {
            Server = server;
            AccessToken = accessToken;
            UserName = userName;
            Password = pswd;
            SessionId = sessionId;
        }

        public string AccessToken { get; }
        public Uri Server { get; }
        public string SessionId { get; }
        public string UserName { get; }
        public string Password { get; }

        /// <summary>
        /// Each read returns a fresh WireguardUpdateResponseMapper, so no mapper state is shared
        /// between calls.
        /// </summary>
        internal static WireguardUpdateResponseMapper ResponseMapper => new WireguardUpdateResponseMapper();
    }
}
