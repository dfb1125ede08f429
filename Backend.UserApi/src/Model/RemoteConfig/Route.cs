/*
 * Top of a nested tree: Route holds a Torrent, which holds a list of Section entries.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.RemoteConfig
{
    [DataContract]
    internal sealed class Route
    {
        [DataMember(Name = "torrent")]
        internal Torrent Torrent { get; set; }
    }
}
