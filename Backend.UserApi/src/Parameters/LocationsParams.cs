using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Interfaces.Parameters;
using Backend.UserApi.Mappers;
using Backend.UserApi.Misc;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры операции получения информации о доступных серверах.
    /// </summary>
    public class LocationsParams
    {
        /// <summary>
        /// Создание экземпляра <see cref="LocationsParams"/>.
        /// </summary>
        /// <param name="accessToken">Токен доступа</param>
        /// <param name="protocolType">Тип протокола для которого запрашивается список доступных серверов</param>
        /// <param name="sdkVersion">Данные о версии SDK</param>
        /// <param name="appVersion">Данные о версии Приложения</param>
        public LocationsParams(string accessToken, ProtocolType protocolType, string sdkVersion, string appVersion)
        {
            // This overload always requests the IPv4 list and also carries SDK and app versions.
            this.AccessToken = accessToken;
            this.ProtocolType = protocolType;
            this.IPv6 = false;
            this.SdkVersion = sdkVersion;
            this.AppVersion = appVersion;
        }

        /// <summary>
        /// Создание экземпляра <see cref="LocationsParams"/>.
        /// </summary>
        /// <param name="accessToken">Токен доступа</param>
        /// <param name="protocolType">Тип протокола для которого запрашивается список доступных серверов</param>
        /// <param name="ipv6">Признак запроса IPv6 серверов</param>
        public LocationsParams(string accessToken, ProtocolType protocolType, bool ipv6)
        {
            // This overload leaves SdkVersion and AppVersion null; only the IPv6 flag is chosen by
            // the caller.
            this.AccessToken = accessToken;
            this.ProtocolType = protocolType;
            this.IPv6 = ipv6;
        }

        /// <summary>
        /// Токен аутентификации.
        /// </summary>
        [StringifyIncluded]
        public string AccessToken { get; }

        /// <summary>
        /// Тип протокола для которого запрашивается список доступных серверов.
        /// </summary>
        [StringifyIncluded]
        [ParamName("type")]
        public ProtocolType ProtocolType { get; }

        /// <summary>
        /// Признак запроса IPv6 серверов.
        /// </summary>
        [StringifyIncluded]
        [ParamName("ipv6")]
        public bool IPv6 { get; }

        /// <summary>
        /// Версия SDK.
        /// </summary>
        [StringifyIncluded]
        [ParamName("sdk_version")]
        public string SdkVersion { get; }

        /// <summary>
        /// Версия приложения.
        /// </summary>
        [StringifyIncluded]
        [ParamName("app_version")]
        public string AppVersion { get; }

        /// <summary>
        /// Unlike the other parameter classes this mapper property is per instance, not static, so
        /// it is reached through an object.
        /// </summary>
        internal LocationsResponseMapper ResponseMapper => new LocationsResponseMapper();

        /// <summary>
        /// Представляет параметры в виде строки
        /// </summary>
        public override string ToString() => this.AttributesToString();
    }
}
