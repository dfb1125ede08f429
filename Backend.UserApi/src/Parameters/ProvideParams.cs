using System;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Interfaces.Parameters;
using Backend.UserApi.Mappers;
using Backend.UserApi.Misc;
using Backend.UserApi.Model.Nodes;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры операции получения информации о клиентском подключении.
    /// </summary>
    public class ProvideParams
    {
        /// <summary>
        /// Создает экземпляр <see cref="ProvideParams"/>.
        /// </summary>
        /// <param name="vpnNode">Параметры узла доступа</param>
        /// <param name="accessToken">Токен аутентификации.</param>
        /// <param name="withCertificate">Признак необходимости сертификата.</param>
        /// <param name="type">Тип учетной записи клиентского доступа.</param>
        /// <param name="sdkVersion">Данные о версии SDK.</param>
        /// <param name="appVersion">Данные о версии Приложения.</param>
        public ProvideParams(VpnNode vpnNode, string accessToken, bool withCertificate, ProtocolType type, string sdkVersion, string appVersion)
        {
            // Base of the constructor chain: every other overload ends here, so these six values
            // are always set; anything the chosen overload does not take stays null or false.
            this.VpnNode = vpnNode;
            this.AccessToken = accessToken;
            this.WithCertificate = withCertificate;
            this.Type = type;
            this.SdkVersion = sdkVersion;
            this.AppVersion = appVersion;
        }

        /// <summary>
        /// Создает экземпляр <see cref="ProvideParams"/>.
        /// </summary>
        /// <param name="vpnNode">Параметры узла доступа</param>
        /// <param name="accessToken">Токен аутентификации.</param>
        /// <param name="withCertificate">Признак необходимости сертификата.</param>
        /// <param name="type">Тип учетной записи клиентского доступа.</param>
        /// <param name="sdkVersion">Данные о версии SDK.</param>
        /// <param name="appVersion">Данные о версии Приложения.</param>
        /// <param name="configVersion">Версия конфигурации</param>
        public ProvideParams(VpnNode vpnNode, string accessToken, bool withCertificate, ProtocolType type, string sdkVersion, string appVersion, string configVersion)
            : this(vpnNode, accessToken, withCertificate, type, sdkVersion, appVersion)
        {
            // Adds only the config version on top of the six base values.
            this.ConfigVersion = configVersion;
        }

        /// <summary>
        /// Создание экземпляра <see cref="ProvideParams"/>
        /// </summary>
        /// <param name="vpnNode">Параметры узла доступа</param>
        /// <param name="accessToken">Токен аутентификации</param>
        /// <param name="withCertificate">Признак необходимости сертификата</param>
        /// <param name="type">Тип протокола для которого запрашивается список доступных серверов</param>
        /// <param name="sdkVersion">Данные о версии SDK</param>
        /// <param name="appVersion">Данные о версии Приложения</param>
        /// <param name="configVersion">Версия конфигурации</param>
        /// <param name="ipv6">Признак запроса IPv6 серверов</param>
        public ProvideParams(VpnNode vpnNode, string accessToken, bool withCertificate, ProtocolType type, string sdkVersion, string appVersion, string configVersion, bool ipv6)
            :this(vpnNode, accessToken, withCertificate, type, sdkVersion, appVersion, configVersion)
        {
            // Adds the IPv6 flag; shorter overloads leave it false.
            this.IPv6 = ipv6;
        }

        /// <summary>
        /// Создание экземпляра <see cref="ProvideParams"/>
        /// </summary>
        /// <param name="vpnNode">Параметры узла доступа</param>
        /// <param name="accessToken">Токен аутентификации</param>
        /// <param name="withCertificate">Признак необходимости сертификата</param>
        /// <param name="type">Тип протокола для которого запрашивается список доступных серверов</param>
        /// <param name="sdkVersion">Данные о версии SDK</param>
        /// <param name="appVersion">Данные о версии Приложения</param>
        /// <param name="configVersion">Версия конфигурации</param>
        /// <param name="ipv6">Признак запроса IPv6 серверов</param>
        /// <param name="profile">Профиль "ipsec-ike2"</param>
        public ProvideParams(VpnNode vpnNode, string accessToken, bool withCertificate, ProtocolType type, string sdkVersion, string appVersion, string configVersion, bool ipv6, string profile)
            : this(vpnNode, accessToken, withCertificate, type, sdkVersion, appVersion, configVersion, ipv6)
        {
            // Adds the profile; shorter overloads leave it null.
            this.Profile = profile;
        }

        /// <summary>
        /// Создание экземпляра <see cref="ProvideParams"/>
        /// </summary>
        /// <param name="vpnNode">Параметры узла доступа</param>
        /// <param name="accessToken">Токен аутентификации</param>
        /// <param name="withCertificate">Признак необходимости сертификата</param>
        /// <param name="type">Тип протокола для которого запрашивается список доступных серверов</param>
        /// <param name="sdkVersion">Данные о версии SDK</param>
        /// <param name="appVersion">Данные о версии Приложения</param>
        /// <param name="configVersion">Версия конфигурации</param>
        /// <param name="ipv6">Признак запроса IPv6 серверов</param>
        /// <param name="profile">Профиль "ipsec-ike2"</param>
        /// <param name="customDns">URL кастомного DNS сервера</param>
        public ProvideParams(VpnNode vpnNode, string accessToken, bool withCertificate, ProtocolType type, string sdkVersion, string appVersion, string configVersion, bool ipv6, string profile, string customDns)
            : this(vpnNode, accessToken, withCertificate, type, sdkVersion, appVersion, configVersion, ipv6, profile)
        {
            // Adds the custom DNS value; shorter overloads leave it null.
            this.CustomDns = customDns;
        }

        /// <summary>
        /// Создание экземпляра <see cref="ProvideParams"/>
        /// </summary>
        /// <param name="vpnNode">Параметры узла доступа</param>
        /// <param name="accessToken">Токен аутентификации</param>
        /// <param name="withCertificate">Признак необходимости сертификата</param>
        /// <param name="type">Тип протокола для которого запрашивается список доступных серверов</param>
        /// <param name="sdkVersion">Данные о версии SDK</param>
        /// <param name="appVersion">Данные о версии Приложения</param>
        /// <param name="configVersion">Версия конфигурации</param>
        /// <param name="ipv6">Признак запроса IPv6 серверов</param>
        /// <param name="profile">Профиль "ipsec-ike2"</param>
        /// <param name="customDns">URL кастомного DNS сервера для клиента, в ответ которого сервер отдает custom_dns='none'</param>
        /// <param name="userDns">API домена "проект для пользователей" в виде base64 строки</param>
        public ProvideParams(VpnNode vpnNode, string accessToken, bool withCertificate, ProtocolType type, string sdkVersion, string appVersion, string configVersion, bool ipv6, string profile, string customDns, string userDns)
            : this(vpnNode, accessToken, withCertificate, type, sdkVersion, appVersion, configVersion, ipv6, profile, customDns)
        {
            // Adds the user DNS value, described as a base64 string; it is passed through
            // unchanged.
            this.UserDns = userDns;
        }

        /// <summary>
        /// Создание экземпляра <see cref="ProvideParams"/>
        /// </summary>
        /// <param name="vpnNode">Параметры узла доступа</param>
        /// <param name="accessToken">Токен аутентификации</param>
        /// <param name="withCertificate">Признак необходимости сертификата</param>
        /// <param name="type">Тип протокола для которого запрашивается список доступных серверов</param>
        /// <param name="sdkVersion">Данные о версии SDK</param>
        /// <param name="appVersion">Данные о версии Приложения</param>
        /// <param name="configVersion">Версия конфигурации</param>
        /// <param name="ipv6">Признак запроса IPv6 серверов</param>
        /// <param name="profile">Профиль "ipsec-ike2"</param>
        /// <param name="customDns">URL кастомного DNS сервера для клиента, в ответ которого сервер отдает custom_dns='none'</param>
        /// <param name="userDns">API домена "проект для пользователей" в виде base64 строки</param>
        /// <param name="hydraRoutes">Признак запроса маршрутов hydra</param>
        public ProvideParams(VpnNode vpnNode, string accessToken, bool withCertificate, ProtocolType type, string sdkVersion, string appVersion, string configVersion, bool ipv6, string profile, string customDns, string userDns, bool hydraRoutes)
            : this(vpnNode, accessToken, withCertificate, type, sdkVersion, appVersion, configVersion, ipv6, profile, customDns, userDns)
        {
            // Last link of the chain; only this overload can set HydraRoutes, which otherwise
            // stays false.
            this.HydraRoutes = hydraRoutes;
        }

        /// <summary>
        /// Токен аутентификации.
        /// </summary>
        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }

        /// <summary>
        /// Параметры виртуального ноды.
        /// </summary>
        [StringifyIncluded]
        public VpnNode VpnNode { get; }

        /// <summary>
        /// Тип учетной записи клиентского доступа.
        /// </summary>
        [StringifyIncluded]
        [ParamName("type")]
        public ProtocolType Type { get; }

        /// <summary>
        /// Признак необходимости сертификата.
        /// </summary>
        [StringifyIncluded]
        [ParamName("cert")]
        public bool WithCertificate { get; set; }

        /// <summary>
        /// Данные о версии SDK.
        /// </summary>
        [StringifyIncluded]
        [ParamName("sdk_version")]
        public string SdkVersion { get; }

        /// <summary>
        /// Данные о версии Приложения.
        /// </summary>
        [StringifyIncluded]
        [ParamName("app_version")]
        public string AppVersion { get; }

        /// <summary>
        /// Версия конфигурации.
        /// </summary>
        [StringifyIncluded]
        [ParamName("config_version")]
        public string ConfigVersion { get; }

        /// <summary>
        /// Признак запроса IPv6 серверов
        /// </summary>
        [StringifyIncluded]
        [ParamName("ipv6")]
        public bool IPv6 { get; }

        /// <summary>
        /// Профиль "ipsec-ike2".
        /// </summary>
        [StringifyIncluded]
        [ParamName("profile")]
        public string Profile { get; }

        /// <summary>
        /// URL кастомного DNS сервера
        /// </summary>
        [StringifyIncluded]
        [ParamName("custom_dns")]
        public string CustomDns { get; }

        /// <summary>
        /// API домена "проект для пользователей" в виде base64 строки.
        /// </summary>
        [StringifyIncluded]
        [ParamName("user_dns")]
        public string UserDns { get; }

        /// <summary>
        /// Признак запроса маршрутов hydra.
        /// </summary>
        [StringifyIncluded]
        [ParamName("hydra_routes")]
        public bool HydraRoutes { get; }

        /// <summary>
        /// Creates a new mapper on every access.
        /// </summary>
        internal static ProvideResponseMapper ResponseMapper => new ProvideResponseMapper();

        /// <summary>
        /// Представляет параметры в виде строки
        /// </summary>
        public override string ToString() => this.AttributesToString();
    }
}
