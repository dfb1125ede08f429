using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Carries only the common result and error fields.
    /// </summary>
    [DataContract]
    public class VerifyResponse : BaseBackendResponse
    {
    }
}
