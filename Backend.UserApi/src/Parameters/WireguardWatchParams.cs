using Backend.UserApi.Mappers;
using System;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры операции освобождения сессии подключения к виртуальному узлу доступа.
    /// </summary>
    public class WireguardWatchParams
    {
        /// <summary>
        /// Only the server and session id are needed to release a session.
        /// </summary>
        public WireguardWatchParams(Uri server, string sessionId)
        {
            Server = server;
            SessionId = sessionId;
        }

        public Uri Server { get; }
        public string SessionId { get; }

        /// <summary>
        /// Creates a new mapper on every read.
        /// </summary>
        internal static WireguardWatchResponseMapper ResponseMapper => new WireguardWatchResponseMapper();
    }
}
