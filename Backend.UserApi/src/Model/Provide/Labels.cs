using System.Runtime.Serialization;
using Backend.UserApi.Attributes;

namespace Backend.UserApi.Model.Provide
{
    /// <summary>
    /// Информация о местоположении сервера.
    /// </summary>
    [DataContract]
    public class Labels
    {
        /// <summary>
        /// Parameterless constructor; values are filled through the internal setters.
        /// </summary>
        public Labels()
        {
        }

        /// <summary>
        /// Город расположения сервера.
        /// </summary>
        [DataMember(Name = "server_city")]
        [StringifyIncluded]
        public string City { get; internal set; }

        /// <summary>
        /// Страна расположения сервера.
        /// </summary>
        [DataMember(Name = "server_country")]
        [StringifyIncluded]
        public string Country { get; internal set; }

        /// <summary>
        /// Штат расположения сервера.
        /// </summary>
        [DataMember(Name = "server_state")]
        [StringifyIncluded]
        public string State { get; internal set; }
    }
}
