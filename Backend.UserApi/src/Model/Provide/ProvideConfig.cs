/*
 * Holds a version string and a data string, bound by the data contract to the "version" and "data"
 * keys.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Model.Provide
{
    [DataContract]
    public class ProvideConfig
    {
        [DataMember(Name = "version")]
        public string Version { get; set; }

        [DataMember(Name = "data")]
        public string Data { get; set; }
    }
}
