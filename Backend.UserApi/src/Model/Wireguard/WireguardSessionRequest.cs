using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Wireguard
{
    /// <summary>
    /// Body of the session call; all four members lack EmitDefaultValue=false, so null values are
    /// still written.
    /// </summary>
    [DataContract]
    internal sealed class WireguardSessionRequest
    {
        /// <summary>
        /// Идентификатор сессии.
        /// </summary>
        [DataMember(Name = "session_id")]
        internal string SessionId { get; set; }

        /// <summary>
        /// Имя пользователя.
        /// </summary>
        [DataMember(Name = "username")]
        internal string UserName { get; set; }

        /// <summary>
        /// Пароль пользователя согласно протоколу SOCKS5.
        /// </summary>
        [DataMember(Name = "password")]
        internal string Password { get; set; }

        /// <summary>
        /// Токен действительности.
        /// </summary>
        [DataMember(Name = "access_token")]
        internal string AccessToken { get; set; }
    }
}
