using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// HydraRoutesJson holds the "hydra_routes" object as compact JSON, or null when absent.
    /// </summary>
    [DataContract]
    public class ProvideResponse : BaseBackendResponse
    {
        public string HydraRoutesJson { get; internal set; }
    }
}
