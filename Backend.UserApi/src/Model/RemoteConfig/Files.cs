/*
 * Maps the "test", "cnl" and "bpl" keys onto string properties. Values stay as text, with no
 * parsing or checking here.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.RemoteConfig
{
    [DataContract]
    internal sealed class Files
    {
        [DataMember(Name = "test")]
        internal string Test { get; set; }

        [DataMember(Name = "cnl")]
        internal string ClientNetworkListHash { get; set; }

        [DataMember(Name = "bpl")]
        internal string ByPassListHash { get; set; }
    }
}
