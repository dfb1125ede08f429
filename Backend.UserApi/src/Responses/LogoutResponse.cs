/*
 * Logout reply adds no fields; the base result and error decide success.
 */
namespace Backend.UserApi.Responses
{
    public class LogoutResponse : BaseBackendResponse
    {
    }
}
