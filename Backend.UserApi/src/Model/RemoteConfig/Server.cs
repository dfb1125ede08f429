/*
 * Holds the strings under the "ips" key, kept as text and not parsed into addresses.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.RemoteConfig
{
    [DataContract]
    internal sealed class Server
    {
        [DataMember(Name = "ips")]
        internal List<string> Ips { get; set; }
    }
}
