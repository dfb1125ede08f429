using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Mapped without a result check. SessionId is the "session_id" that the update, watch and
    /// disconnect calls take.
    /// </summary>
    [DataContract]
    public class WireguardConnectResponse : BaseResponse
    {
        [DataMember(Name = "session_id")]
        public string SessionId { get; internal set; }
    }
}
