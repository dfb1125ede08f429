using System;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Interfaces.Parameters;
using Backend.UserApi.Mappers;
using Backend.UserApi.Misc;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры операции аутентификации.
    /// </summary>
    public class LoginParams
    {
        /// <summary>
        /// Инициализирует новый экземпляр <see cref="LoginParams"/>.
        /// </summary>
        /// <param name="carrierId">Идентификатор оператора связи.</param>
        /// <param name="deviceId">Идентификатор для учета (идентификатор инсталляции).</param>
        public LoginParams(string carrierId, string deviceId)
        {
            // AuthenticationMethod stays at the enum default and AccessToken stays null through
            // this overload.
            this.CarrierId = carrierId;
            this.DeviceId = deviceId;
        }

        /// <summary>
        /// Инициализирует новый экземпляр <see cref="LoginParams"/>.
        /// </summary>
        /// <param name="carrierId">Идентификатор оператора связи.</param>
        /// <param name="deviceId">Идентификатор для учета (идентификатор инсталляции).</param>
        /// <param name="authenticationMethod">Разновидность метода аутентификации.</param>
        /// <param name="accessToken">Токен аутентификации.</param>
        public LoginParams(string carrierId, string deviceId, AuthenticationMethod authenticationMethod, string accessToken)
            : this(carrierId, deviceId)
        {
            // Chains to the carrier/device constructor first, then adds the method and token.
            this.AuthenticationMethod = authenticationMethod;
            this.AccessToken = accessToken;
        }

        /// <summary>
        /// Инициализирует новый экземпляр <see cref="LoginParams"/>.
        /// </summary>
        /// <param name="authenticationMethod">Разновидность метода аутентификации.</param>
        /// <param name="deviceId">Идентификатор для учета (идентификатор инсталляции).</param>
        internal LoginParams(AuthenticationMethod authenticationMethod, string deviceId)
        {
            // Internal overload; CarrierId and AccessToken stay null here.
            this.AuthenticationMethod = authenticationMethod;
            this.DeviceId = deviceId;
        }

        /// <summary>
        /// Токен аутентификации.
        /// </summary>
        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }

        /// <summary>
        /// Разновидность метода аутентификации.
        /// </summary>
        [StringifyIncluded]
        public AuthenticationMethod AuthenticationMethod { get; }

        /// <summary>
        /// Идентификатор для учета (идентификатор инсталляции).
        /// </summary>
        [StringifyIncluded]
        public string DeviceId { get; }

        /// <summary>
        /// Идентификатор оператора связи.
        /// </summary>
        [StringifyIncluded]
        [ParamName("carrier_id")]
        public string CarrierId { get; }

        /// <summary>
        /// Код мобильной сети (МСС).
        /// </summary>
        public string Mcc { get; set; }

        /// <summary>
        /// Код мобильной сети (МНС).
        /// </summary>
        public string Mnc { get; set; }

        /// <summary>
        /// Электронная почта пользователя.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Идентификатор рекламодателя
        /// </summary>
        public string Idfa { get; set; }

        /// <summary>
        /// Часовой пояс.
        /// </summary>
        [ParamName("tz")]
        public string TimeZone { get; set; }

        /// <summary>
        /// Код языка для клиентского приложения.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Код страны пользователя.
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// Имя устройства.
        /// </summary>
        [ParamName("device_name")]
        public string DeviceName { get; set; }

        /// <summary>
        /// A fresh mapper is built on each access.
        /// </summary>
        internal static LoginResponseMapper ResponseMapper => new LoginResponseMapper();

        /// <summary>
        /// Представляет параметры в виде строки
        /// </summary>
        public override string ToString() => this.AttributesToString();
    }
}
