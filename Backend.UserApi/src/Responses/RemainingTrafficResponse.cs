using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// IsUnlimited is not a data member; it is set from the "UNLIMITED" result.
    /// </summary>
    [DataContract]
    public class RemainingTrafficResponse : BaseBackendResponse
    {
        public bool IsUnlimited { get; internal set; }
    }
}
