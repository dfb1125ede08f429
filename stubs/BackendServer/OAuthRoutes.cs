// Stand-in for the authorization server (a sign-in service): the OAuth 2.0 token endpoint the
// authorization COM class posts to. It answers the password, client-credentials and refresh-token
// grants from what the form carries; refresh tokens it issued are kept, used ones are revoked.
namespace BackendServer;

public sealed partial class StandInServer
{
    /// <summary>Refresh tokens issued and not yet used, with the client and scope they were issued for.</summary>
    private readonly Dictionary<string, (string Client, string? Scope)> refreshTokens = new();

    /// <summary>Seconds an issued access token lives.</summary>
    private const int AccessTokenLifetime = 3600;

    private void AddOAuthRoutes()
    {
        Routes["POST /OAuth/Token"] = OAuthToken;
    }

    private Reply OAuthToken(Request request)
    {
        var form = request.Form;
        string? client = form["client_id"];
        string? secret = form["client_secret"];
        if (string.IsNullOrEmpty(client) || string.IsNullOrEmpty(secret))
        {
            return OAuthError("invalid_client", "Client id and secret are required.", 401);
        }

        string? scope = form["scope"];
        lock (sync)
        {
            switch (form["grant_type"])
            {
                case "password":
                    if (string.IsNullOrEmpty(form["username"]) || string.IsNullOrEmpty(form["password"]))
                    {
                        return OAuthError("invalid_grant", "User name and password are required.");
                    }
                    return IssueTokens(client, scope, withRefresh: true);
                case "client_credentials":
                    return IssueTokens(client, scope, withRefresh: false);
                case "refresh_token":
                    string? refresh = form["refresh_token"];
                    if (refresh == null || !refreshTokens.TryGetValue(refresh, out var issued) || issued.Client != client)
                    {
                        return OAuthError("invalid_grant", "Unknown or used refresh token.");
                    }
                    refreshTokens.Remove(refresh);
                    return IssueTokens(client, scope ?? issued.Scope, withRefresh: true);
                default:
                    return OAuthError("unsupported_grant_type", $"Grant type '{form["grant_type"]}' is not supported.");
            }
        }
    }

    private Reply IssueTokens(string client, string? scope, bool withRefresh)
    {
        string? refresh = null;
        if (withRefresh)
        {
            refresh = NewSecret();
            refreshTokens[refresh] = (client, scope);
        }
        var body = new Dictionary<string, object> { ["access_token"] = NewSecret(), ["token_type"] = "bearer", ["expires_in"] = AccessTokenLifetime };
        if (refresh != null) body["refresh_token"] = refresh;
        if (scope != null) body["scope"] = scope;
        return Reply.Json(body);
    }

    private static Reply OAuthError(string error, string description, int status = 400) =>
        Reply.Json(new { error, error_description = description }, status);
}
