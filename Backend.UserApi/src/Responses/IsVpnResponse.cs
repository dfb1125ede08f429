/*
 * Response that adds one flag, IsConnected, to the common result fields.
 */
namespace Backend.UserApi.Responses
{
    public class IsVpnResponse: BaseBackendResponse
    {
        public bool IsConnected { get; internal set; }
    }
}
