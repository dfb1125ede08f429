using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Mapped without a result check; only transport metadata and any exception are kept.
    /// </summary>
    [DataContract]
    public class WireguardUpdateResponse : BaseResponse
    {
    }
}
