using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Interfaces.Parameters;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры операции получения информации о подключении.
    /// </summary>
    public class CurrentParams
    {
        /// <summary>
        /// Создает экземпляр <see cref="CurrentParams"/>.
        /// </summary>
        public CurrentParams(string accessToken)
        {
            // The token is the only value this request carries; it cannot be changed after
            // construction.
            this.AccessToken = accessToken;
        }

        /// <summary>
        /// Токен аутентификации.
        /// </summary>
        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }

        /// <summary>
        /// A new mapper is created on each access; callers should not expect the same instance
        /// twice.
        /// </summary>
        internal static CurrentResponseMapper ResponseMapper => new CurrentResponseMapper();

        /// <summary>
        /// Представляет параметры в виде строки
        /// </summary>
        public override string ToString() => this.AttributesToString();
    }
}
