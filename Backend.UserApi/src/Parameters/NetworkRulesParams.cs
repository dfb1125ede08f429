using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Interfaces.Parameters;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    /// <summary>
    /// Параметры операции получения правил фильтрации
    /// </summary>
    public class NetworkRulesParams
    {
        /// <summary>
        /// The three values are fixed at construction; none of them is checked here.
        /// </summary>
        public NetworkRulesParams(string carrierId, string server, string hash)
        {
            CarrierId = carrierId;
            ServerAddress = server;
            Hash = hash;
        }

        /// <summary>
        /// Идентификатор оператора связи.
        /// </summary>
        [StringifyIncluded]
        public string CarrierId { get; }

        /// <summary>
        /// Адрес сервера аутентификации
        /// </summary>
        [StringifyIncluded]
        public string ServerAddress { get; }

        /// <summary>
        /// Хэш правил
        /// </summary>
        [StringifyIncluded]
        public string Hash { get; }

        /// <summary>
        /// Returns a new mapper each time it is read.
        /// </summary>
        internal static NetworkRulesResponseMapper ResponseMapper => new NetworkRulesResponseMapper();

        /// <summary>
        /// Представляет параметры в виде строки
        /// </summary>
        public override string ToString() => this.AttributesToString();
    }
}
