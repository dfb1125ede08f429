using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Interfaces.Parameters;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры операции получения конфигурации
    /// </summary>
    public class RemoteConfigParams
    {
        /// <summary>
        /// Both values are stored as given and cannot be changed later.
        /// </summary>
        public RemoteConfigParams(string accessToken, string carrierId)
        {
            this.AccessToken = accessToken;
            this.CarrierId = carrierId;
        }

        /// <summary>
        /// Токен аутентификации
        /// </summary>
        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }

        /// <summary>
        /// Идентификатор оператора сети
        /// </summary>
        [StringifyIncluded]
        [ParamName("carrier_id")]
        public string CarrierId { get; }

        /// <summary>
        /// Returns a fresh mapper on each access.
        /// </summary>
        internal static RemoteConfigResponseMapper ResponseMapper => new RemoteConfigResponseMapper();

        /// <summary>
        /// Представляет параметры в виде строки
        /// </summary>
        public override string ToString() => this.AttributesToString();
    }
}
