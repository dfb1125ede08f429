using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Interfaces.Parameters;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры операции авторизации по логину и паролю
    /// </summary>
    public class VerifyParams
    {
        /// <summary>
        /// Создание экземпляра <see cref="VerifyParams"/>.
        /// </summary>
        /// <param name="userName">Имя пользователя</param>
        /// <param name="password">Пароль пользователя</param>
        public VerifyParams(string userName, string password)
        {
            // Both values are stored as given; only the user name goes into the string form.
            this.UserName = userName;
            this.Password = password;
        }

        /// <summary>
        /// Имя пользователя
        /// </summary>
        [StringifyIncluded]
        [ParamName("username")]
        public string UserName { get; }

        /// <summary>
        /// Пароль пользователя
        /// </summary>
        [ParamName("password")]
        public string Password { get; }

        /// <summary>
        /// Each read builds a new mapper.
        /// </summary>
        internal static VerifyResponseMapper ResponseMapper => new VerifyResponseMapper();

        /// <summary>
        /// Представляет параметры в виде строки
        /// </summary>
        public override string ToString() => this.AttributesToString();
    }
}
