/*
 * Carries only a session id, which the data contract binds to the "session_id" key.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Wireguard
{
    [DataContract]
    internal sealed class WireguardWatchRequest
    {
        /// <summary>
        /// Идентификатор сессии.
        /// </summary>
        [DataMember(Name = "session_id")]
        internal string SessionId { get; set; }
    }
}
