/*
 * Device type string that login requests always send as device_type.
 */
namespace Backend.UserApi.Constants;

internal static class DeviceType
{
    public const string Windows = "windows";
}
