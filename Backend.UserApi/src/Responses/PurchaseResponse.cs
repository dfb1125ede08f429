using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// IsPurchased is not a data member; it is set from the result.
    /// </summary>
    [DataContract]
    public class PurchaseResponse : BaseBackendResponse
    {
        public bool IsPurchased { get; internal set; }
    }
}
