using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Interfaces.Parameters;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры операции отправки отзыва.
    /// </summary>
    public class FeedbackParams
    {
        /// <summary>
        /// Создает экземпляр <see cref="FeedbackParams"/>
        /// </summary>
        /// <param name="accessToken">Токен аутентификации</param>
        /// <param name="feedback">Отзыв</param>
        public FeedbackParams(string accessToken, string feedback)
        {
            // Email is not set here, so through this overload it stays null.
            this.AccessToken = accessToken;
            this.Feedback = feedback;
        }

        /// <summary>
        /// Создает экземпляр <see cref="FeedbackParams"/>
        /// </summary>
        /// <param name="accessToken">токен аутентификации</param>
        /// <param name="feedback">Текст отзыва</param>
        /// <param name="email">email для обратной связи</param>
        public FeedbackParams(string accessToken, string feedback, string email)
            : this(accessToken, feedback)
        {
            // Chains to the two-argument constructor first, so token and feedback are set before
            // the email.
            this.Email = email;
        }

        /// <summary>
        /// Токен аутентификации.
        /// </summary>
        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }

        /// <summary>
        /// Отзыв.
        /// </summary>
        [StringifyIncluded]
        [ParamName("feedback")]
        public string Feedback { get; }

        /// <summary>
        /// Контактный адрес электронной почты пользователя.
        /// </summary>
        [StringifyIncluded]
        [ParamName("email")]
        public string Email { get; }

        /// <summary>
        /// Each read of this property returns a fresh mapper.
        /// </summary>
        internal static FeedbackResponseMapper ResponseMapper => new FeedbackResponseMapper();

        /// <summary>
        /// Представляет параметры в виде строки
        /// </summary>
        public override string ToString() => this.AttributesToString();
    }
}
