/*
 * After the shared mapping, parses the body again with Json.NET to pull out the hydra_routes
 * property. It keeps that property as compact JSON text.
 */
using System.IO;
using System.Net.Http;
using Backend.UserApi.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend.UserApi.Mappers;

internal sealed class ProvideResponseMapper : ResponseMapper<ProvideResponse>
{
    #region Class Methods

    protected override ProvideResponse FromResponse(string content, HttpResponseMessage message)
    {
        var response = base.FromResponse(content, message);

        if (response != null && response.DeserializingSucceeded)
        {
            var tmp = JsonConvert.DeserializeObject<dynamic>(content);

            // A body that parses to an array or a scalar throws here instead of returning an error
            // reply.
            if (tmp is not JObject)
            {
                throw new InvalidDataException("JSON is invalid");
            }

            JObject routes = tmp["hydra_routes"];
            // A missing property gives null from the indexer, so HydraRoutesJson stays null.
            // Formatting.None drops all whitespace.
            response.HydraRoutesJson = routes?.ToString(Formatting.None);
        }

        return response;
    }

    #endregion
}
