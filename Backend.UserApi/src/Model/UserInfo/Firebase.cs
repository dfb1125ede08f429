using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.UserInfo
{
    /// <summary>
    /// Profile fields use the camelCase keys displayName, email, localId and photoUrl, unlike the
    /// snake_case keys elsewhere.
    /// </summary>
    [DataContract]
    public class Firebase
    {
        /// <summary>
        /// Имя пользователя
        /// </summary>
        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Email пользователя
        /// </summary>
        [DataMember(Name = "email")]
        public string Email { get; set; }

        /// <summary>
        /// Идентификатор в системе firebase
        /// </summary>
        [DataMember(Name = "localId")]
        public string LocalId { get; set; }

        /// <summary>
        /// Профильное фото пользователя
        /// </summary>
        [DataMember(Name = "photoUrl")]
        public Uri PhotoUrl { get; set; }
    }
}
