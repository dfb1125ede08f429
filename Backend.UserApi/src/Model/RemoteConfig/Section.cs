/*
 * The Sections property holds Server entries, and the data contract reads them from the "servers"
 * key.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.RemoteConfig
{
    [DataContract]
    internal sealed class Section
    {
        [DataMember(Name = "servers")]
        internal List<Server> Sections { get; set; }
    }
}
