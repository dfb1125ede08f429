using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Interfaces.Parameters;
using Backend.UserApi.Mappers;
using Backend.UserApi.Misc;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры операции получения параметров подключения.
    /// </summary>
    public class CredentialsParams
    {
        /// <summary>
        /// Создает экземпляр <see cref="CredentialsParams"/>.
        /// </summary>
        /// <param name="accessToken">Токен аутентификации.</param>
        /// <param name="protocolType">Тип протокола подключения.</param>
        public CredentialsParams(string accessToken, ProtocolType protocolType)
        {
            // Token and protocol are fixed at construction; Country and WithCertificate are
            // settable afterwards and stay null and false until set.
            this.AccessToken = accessToken;
            this.ProtocolType = protocolType;
        }

        /// <summary>
        /// Токен аутентификации.
        /// </summary>
        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }

        /// <summary>
        /// Код страны текущего соединения.
        /// </summary>
        [StringifyIncluded]
        [ParamName("country")]
        public string Country { get; set; }

        /// <summary>
        /// Признак необходимости сертификата.
        /// </summary>
        [StringifyIncluded]
        [ParamName("cert")]
        public bool WithCertificate { get; set; }

        /// <summary>
        /// Тип протокола подключения
        /// </summary>
        [StringifyIncluded]
        [ParamName("type")]
        public ProtocolType ProtocolType { get; }

        /// <summary>
        /// Static and expression-bodied, so every read builds a new mapper instead of sharing one
        /// instance.
        /// </summary>
        internal static CredentialsResponseMapper ResponseMapper => new CredentialsResponseMapper();

        /// <summary>
        /// Представляет параметры в виде строки
        /// </summary>
        public override string ToString() => this.AttributesToString();
    }
}
