/*
 * Carries the access token and user name for the counters request;
 * BackendServiceProxy.GetObjectParams turns the two ParamName-marked properties into the query
 * keys access_token and username.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    public class CountersParams
    {
        public CountersParams(string accessToken, string userName)
        {
            AccessToken = accessToken;
            UserName = userName;
        }

        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken { get; }

        [StringifyIncluded]
        [ParamName("username")]
        public string UserName { get; }

        internal static CountersResponseMapper ResponseMapper => new CountersResponseMapper();

        public override string ToString()
        {
            return this.AttributesToString();
        }
    }
}
