/*
 * Holds the short remote file names for the Bypass and Networks files.
 */
namespace Backend.UserApi.Constants;

internal static class RemoteFileNames
{
    internal const string Bypass = "bpl";
    internal const string Networks = "cnl";
}
