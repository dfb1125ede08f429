using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Interfaces.Parameters;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры операции получения количества трафика, доступного для загрузки и выгрузки.
    /// </summary>
    public class RemainingTrafficParams
    {
        /// <summary>
        /// Создание экземпляра <see cref="RemainingTrafficParams"/>.
        /// </summary>
        public RemainingTrafficParams(string accessToken)
        {
            // Only the access token is sent for this request.
            this.AccessToken = accessToken;
        }

        /// <summary>
        /// Токен аутентификации.
        /// </summary>
        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }

        /// <summary>
        /// A new mapper is created on each read.
        /// </summary>
        internal static RemainingTrafficResponseMapper ResponseMapper => new RemainingTrafficResponseMapper();

        /// <summary>
        /// Представляет параметры в виде строки
        /// </summary>
        public override string ToString() => this.AttributesToString();
    }
}
