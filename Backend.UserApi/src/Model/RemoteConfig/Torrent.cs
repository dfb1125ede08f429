/*
 * Holds the "sections" list, and each Section in turn holds a list of Server entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.RemoteConfig
{
    [DataContract]
    internal sealed class Torrent
    {
        [DataMember(Name = "sections")]
        internal List<Section> Sections { get; set; }
    }
}
