/*
 * Wraps one backend URL string, read from the "url" key of each list entry.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.RemoteConfig
{
    [DataContract]
    internal sealed class BackendAdress
    {
        [DataMember(Name = "url")]
        internal string BackendAddress { get; set; }
    }
}
