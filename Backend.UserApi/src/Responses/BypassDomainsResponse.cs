/*
 * Backend response that adds a list of domain strings to the common result fields.
 */
using System.Collections.Generic;

namespace Backend.UserApi.Responses
{
    public class BypassDomainsResponse : BaseBackendResponse
    {
        public IList<string> Domains { get; internal set; }
    }
}
