/*
 * Maps a logout reply using only the shared JSON and result handling.
 */
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers;

internal sealed class LogoutResponseMapper : ResponseMapper<LogoutResponse>;
