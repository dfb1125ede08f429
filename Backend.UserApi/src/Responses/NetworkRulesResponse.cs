/*
 * Response whose rules arrive as a single string, not a parsed list.
 */
namespace Backend.UserApi.Responses
{
    public class NetworkRulesResponse : BaseBackendResponse
    {
        public string Rules { get; internal set; }
    }
}
