/*
 * Only FirebaseString is a data member, bound to the "firebase" key. The Firebase property has no
 * DataMember, so it must be filled separately.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.UserInfo
{
    [DataContract]
    public class Social
    {
        /// <summary>
        /// Информация о Firebase
        /// </summary>
        public Firebase Firebase { get; set; }

        [DataMember(Name = "firebase")]
        public string FirebaseString { get; set; }
    }
}
