/*
 * Holds the carrier id, server name and hash that BackendServiceProxy.BypassDomainsAsync passes to
 * PathHelper.CreateRemoteFileUri, together with the mapper that reads the response.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;

namespace Backend.UserApi.Parameters
{
    public class BypassDomainsParams
    {
        public BypassDomainsParams(string carrierId, string serverName, string hash)
        {
            CarrierId = carrierId;
            ServerName = serverName;
            Hash = hash;
        }

        [StringifyIncluded]
        public string CarrierId { get; }

        [StringifyIncluded]
        public string ServerName { get; }

        [StringifyIncluded]
        public string Hash { get; }

        /// <summary>
        /// Expression-bodied, so each read builds a new mapper instance and no mapper is shared
        /// between calls.
        /// </summary>
        internal static BypassDomainsResponseMapper ResponseMapper => new BypassDomainsResponseMapper();

        public override string ToString()
        {
            return this.AttributesToString();
        }
    }
}
