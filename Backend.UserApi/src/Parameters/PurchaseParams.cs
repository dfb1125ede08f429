using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Interfaces.Parameters;
using Backend.UserApi.Mappers;
using System;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры операции покупки тарифа.
    /// </summary>
    public class PurchaseParams
    {
        /// <summary>
        /// Создание экземпляра <see cref="PurchaseParams"/>
        /// </summary>
        /// <param name="accessToken">Токен аутентификации</param>
        /// <param name="type">Тип покупки</param>
        /// <param name="token">Смартрутеровский ваучер</param>
        public PurchaseParams(string accessToken, string type, string token)
        {
            // Type and Token are plain strings passed through without checks; null is kept as is.
            this.AccessToken = accessToken;
            this.Type = type;
            this.Token = token;
        }

        /// <summary>
        /// Токен аутентификации.
        /// </summary>
        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }

        /// <summary>
        /// Тип покупки.
        /// </summary>
        [StringifyIncluded]
        [ParamName("type")]
        public string Type { get; }

        /// <summary>
        /// Смартрутеровский ваучер.
        /// </summary>
        [StringifyIncluded]
        [ParamName("token")]
        public string Token { get; }

        /// <summary>
        /// Each access returns a new mapper.
        /// </summary>
        internal static PurchaseResponseMapper ResponseMapper => new PurchaseResponseMapper();

        /// <summary>
        /// Представляет параметры в виде строки
        /// </summary>
        public override string ToString() => this.AttributesToString();
    }
}
