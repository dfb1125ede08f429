/*
 * Uses the raw mapper alone: JSON and metadata, with no result-string checking.
 */
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers;

internal sealed class WireguardConnectResponseMapper : RawResponseMapper<WireguardConnectResponse>;
