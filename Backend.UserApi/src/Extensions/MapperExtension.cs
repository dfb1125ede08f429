/*
 * Converts a count of milliseconds (not seconds) since the Unix epoch into a UTC DateTime.
 */
using System;

namespace Backend.UserApi.Extensions;

internal static class MapperExtension
{
    internal static DateTime FromUnixTimestamp(this long timestamp)
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(timestamp);
    }
}
