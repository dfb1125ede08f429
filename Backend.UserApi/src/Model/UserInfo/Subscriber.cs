using Backend.UserApi.Misc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.UserInfo
{
    /// <summary>
    /// Only members with DataMember are bound from the payload; AuthenticationMethod, Condition,
    /// ExtRef and the two times keep their defaults unless set in code.
    /// </summary>
    [DataContract]
    public class Subscriber
    {
        /// <summary>
        /// Идентификатор языка пользователя. Пример ru-RU
        /// </summary>
        [DataMember(Name = "locale")]
        public string Locale { get; set; }

        /// <summary>
        /// Идентификатор оператора связи
        /// </summary>
        [DataMember(Name = "carrier_id")]
        public string CarrierId { get; set; }

        /// <summary>
        /// Имя оператора связи
        /// </summary>
        [DataMember(Name = "carrier_name")]
        public string CarrierName { get; set; }

        /// <summary>
        /// Разновидность метода аутентификации
        /// </summary>
        public AuthenticationMethod AuthenticationMethod { get; set; }

        /// <summary>
        /// Отображаемое имя в словаре
        /// </summary>
        [DataMember(Name = "given_name")]
        public string GivenName { get; set; }

        /// <summary>
        /// Состояние
        /// </summary>
        public int Condition { get; set; }

        /// <summary>
        /// Позициии словаря с информацией о покупках.
        /// </summary>
        [DataMember(Name = "purchases")]
        public IList<Purchase> Purchases { get; set; }

        /// <summary>
        /// No DataMember, so this stays null after contract deserialization unless set elsewhere.
        /// </summary>
        public string ExtRef { get; set; }

        /// <summary>
        /// Дата и время регистрации
        /// </summary>
        public DateTime RegistrationTime { get; set; }

        /// <summary>
        /// Дата и время подключения
        /// </summary>
        public DateTime ConnectionTime { get; set; }

        /// <summary>
        /// Информация о социальной сети
        /// </summary>
        [DataMember(Name = "social")]
        public Social Social { get; set; }

        /// <summary>
        /// Имя абонента системы.
        /// </summary>
        [DataMember(Name = "name")]
        internal string Name { get; set; }

        /// <summary>
        /// Внутренний уникальный идентификатор.
        /// </summary>
        [DataMember(Name = "id")]
        internal long Id { get; set; }

        /// <summary>
        /// Количество активированных устройств.
        /// </summary>
        [DataMember(Name = "activated_devices")]
        internal int ActivatedDevices { get; set; }

        /// <summary>
        /// Количество активных подключений.
        /// </summary>
        [DataMember(Name = "active_sessions")]
        internal int ActiveSessions { get; set; }

        /// <summary>
        /// Сведения о сроках аренды и лимитах.
        /// </summary>
        [DataMember(Name = "bundle")]
        internal Bundle Bundle { get; set; }
    }
}
