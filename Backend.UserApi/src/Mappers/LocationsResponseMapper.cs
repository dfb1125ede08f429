/*
 * When deserializing succeeded, builds a fresh VpnCustomLocations list with one entry per
 * location, in the same order. Each entry carries only the location's name.
 */
using System.Net.Http;
using Backend.UserApi.Model.Nodes;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers;

internal sealed class LocationsResponseMapper : ResponseMapper<LocationsResponse>
{
    protected override LocationsResponse FromResponse(string? content, HttpResponseMessage message)
    {
        var response = base.FromResponse(content, message);

        if (!response.DeserializingSucceeded)
        {
            return response;
        }

        response.VpnCustomLocations = [];

        // Locations is read without a null check, so a successful reply is expected to carry it.
        foreach (var item in response.Locations)
        {
            response.VpnCustomLocations.Add(new VpnCustomLocation
            {
                Location = item.Name
            });
        }

        return response;
    }
}
