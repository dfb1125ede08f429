/*
 * Response holding the rx and tx values from the backend reply, each read as a 64-bit integer.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    [DataContract]
    public class CountersResponse : BaseBackendResponse
    {
        [DataMember(Name = "rx")]
        public long Rx { get; internal set; }

        [DataMember(Name = "tx")]
        public long Tx { get; internal set; }
    }
}
