namespace Backend.UserApi.RemoteFiles
{
    /// <summary>
    /// Builds the address of a remote list file: {server}/{carrierId}/{file}/{hash}. A server given
    /// as a bare name or address is reached over https.
    /// </summary>
    internal static class PathHelper
    {
        internal static Uri CreateRemoteFileUri(string carrierId, string serverNameOrAddress, string file, string hash)
        {
            if (!Uri.TryCreate(serverNameOrAddress, UriKind.Absolute, out var server)
                || (server.Scheme != Uri.UriSchemeHttp && server.Scheme != Uri.UriSchemeHttps))
            {
                server = new Uri("https://" + serverNameOrAddress);
            }

            var path = string.Join("/", new[] { carrierId, file, hash }.Select(Uri.EscapeDataString));

            return new Uri(new Uri(server.GetLeftPart(UriPartial.Path).TrimEnd('/') + "/"), path);
        }
    }
}
