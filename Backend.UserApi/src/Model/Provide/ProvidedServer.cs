using System.Runtime.Serialization;
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;

namespace Backend.UserApi.Model.Provide
{
    /// <summary>
    /// Информация о сервере.
    /// </summary>
    [DataContract]
    public class ProvidedServer
    {
        /// <summary>
        /// Empty constructor; members are filled through the internal setters.
        /// </summary>
        public ProvidedServer() { }

        /// <summary>
        /// IPv4 and IPv6 stay null through this overload.
        /// </summary>
        public ProvidedServer(string address, string country, string name, int port)
        {
            Address = address;
            Country = country;
            Name = name;
            Port = port;
        }

        /// <summary>
        /// Same as the four-argument overload plus the separate IPv4 and IPv6 addresses.
        /// </summary>
        public ProvidedServer(string address, string ipv4, string ipv6, string country, string name, int port)
        {
            Address = address;
            Country = country;
            Name = name;
            Port = port;
            IPv4 = ipv4;
            IPv6 = ipv6;
        }

        /// <summary>
        /// Единый список IPv6 и IPv4 адресов.
        /// </summary>
        [DataMember(Name = "address")]
        [StringifyIncluded]
        public string Address { get; internal set; }

        /// <summary>
        /// Адрес для подключения с использованием IPv4.
        /// </summary>
        [DataMember(Name = "ipv4")]
        [StringifyIncluded]
        public string IPv4 { get; internal set; }

        /// <summary>
        /// Адрес для подключения с использованием IPv6.
        /// </summary>
        [DataMember(Name = "ipv6")]
        [StringifyIncluded]
        public string IPv6 { get; internal set; }

        /// <summary>
        /// Код страны, в которой расположен сервер.
        /// </summary>
        [DataMember(Name = "country")]
        [StringifyIncluded]
        public string Country { get; internal set; }

        /// <summary>
        /// Имя сервера.
        /// </summary>
        [DataMember(Name = "name")]
        [StringifyIncluded]
        public string Name { get; internal set; }

        /// <summary>
        /// Порт подключения.
        /// </summary>
        [DataMember(Name = "port")]
        [StringifyIncluded]
        public int Port { get; internal set; }

        /// <summary>
        /// Информация о местоположении сервера.
        /// </summary>
        [DataMember(Name = "labels")]
        [StringifyIncluded]
        public Labels Labels { get; internal set; }

        /// <summary>
        /// Представляет параметры в виде строки
        /// </summary>
        public override string ToString()
        {
            // Wraps the attribute text in parentheses, e.g. text "a" gives "(a)".
            var attributes = this.AttributesToString();
            return "(" + attributes + ")";
        }
    }
}
