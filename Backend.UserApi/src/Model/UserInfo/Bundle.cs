using System.Runtime.Serialization;

namespace Backend.UserApi.Model.UserInfo
{
    /// <summary>
    /// Plan limits returned with the subscriber; the counts are plain integers as sent.
    /// </summary>
    [DataContract]
    internal sealed class Bundle
    {
        /// <summary>
        /// Идентификатор тарифа
        /// </summary>
        [DataMember(Name = "id")]
        internal string Id { get; set; }

        /// <summary>
        /// Имя тарифа
        /// </summary>
        [DataMember(Name = "name")]
        internal string Name { get; set; }

        /// <summary>
        /// Лимит устройств
        /// </summary>
        [DataMember(Name = "devices_limit")]
        internal int DeviceLimit { get; set; }

        /// <summary>
        /// Лимит подключений
        /// </summary>
        [DataMember(Name = "sessions_limit")]
        internal int SessionLimit { get; set; }
    }
}
