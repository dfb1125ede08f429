using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Interfaces.Parameters;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры операции деаутентификации.
    /// </summary>
    public class LogoutParams
    {
        /// <summary>
        /// Создает экземпляр <see cref="LogoutParams"/>.
        /// </summary>
        public LogoutParams(string accessToken)
        {
            this.AccessToken = accessToken;
        }

        /// <summary>
        /// Токен аутентификации.
        /// </summary>
        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }

        internal static LogoutResponseMapper ResponseMapper => new LogoutResponseMapper();

        /// <summary>
        /// Представляет параметры в виде строки
        /// </summary>
        public override string ToString() => this.AttributesToString();
    }
}
