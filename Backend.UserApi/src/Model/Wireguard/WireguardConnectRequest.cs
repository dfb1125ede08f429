using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Wireguard
{
    /// <summary>
    /// Body of the WireGuard connect call; AccessToken and NextHopes use EmitDefaultValue=false, so
    /// when null their keys are omitted from the JSON.
    /// </summary>
    [DataContract]
    internal sealed class WireguardConnectRequest
    {
        /// <summary>
        /// Публичный ключ клиента.
        /// </summary>
        [DataMember(Name = "client_public_key")]
        internal string ClientPublicKey { get; set; }

        /// <summary>
        /// Имя пользователя.
        /// </summary>
        [DataMember(Name = "username")]
        internal string UserName { get; set; }

        /// <summary>
        /// Пароль пользователя согласно протоколу SOCKS5.
        /// Опциональный параметр.
        /// </summary>
        [DataMember(Name = "password")]
        internal string Password { get; set; }

        /// <summary>
        /// Токен действительности.
        /// </summary>
        [DataMember(Name = "access_token", EmitDefaultValue = false)]
        internal string AccessToken { get; set; }

        /// <summary>
        /// Следующие узлы маршрута подключения.
        /// Опциональный параметр.
        /// </summary>
        [DataMember(Name = "next_hops", EmitDefaultValue = false)]
        internal string[] NextHopes { get; set; }
    }
}
