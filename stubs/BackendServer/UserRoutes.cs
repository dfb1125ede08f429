// Stand-in for the backend's user and WireGuard routes (sign-in and VPN provisioning service): it
// issues tokens, VPN credentials and sessions from what each request carries and keeps them in
// memory. Nothing here grants a purchase: the billing route answers unpaid.
using System.Security.Cryptography;
using System.Text.Json;

namespace BackendServer;

public sealed partial class StandInServer
{
    private sealed class User
    {
        public long Id { get; init; }
        public required string AuthMethod { get; init; }
        public string? CarrierId { get; init; }
        public string? VpnUserName { get; set; }
        public string? VpnPassword { get; set; }
        public long Rx { get; set; }
        public long Tx { get; set; }
    }

    private readonly Dictionary<string, User> users = new();
    private readonly Dictionary<string, string> wireguardSessions = new();
    private readonly Dictionary<string, string> remoteFiles = new();
    private long nextUserId = 1;

    /// <summary>Location names served by user/locations and accepted by user/provide.</summary>
    public List<string> Locations { get; } = new() { "us", "de", "gb", "jp" };

    /// <summary>Traffic each user may use (rx + tx bytes): the free allowance.</summary>
    public long TrafficLimit { get; } = 500L * 1024 * 1024;

    /// <summary>Feedback texts received through user/feedback.</summary>
    public List<string> Feedback { get; } = new();

    /// <summary>Stores a remote list file ("bpl" or "cnl") for a carrier under a hash.</summary>
    public void PutRemoteFile(string carrierId, string file, string hash, string content)
    {
        lock (sync) remoteFiles[$"{carrierId}/{file}/{hash}"] = content;
    }

    private void AddUserRoutes()
    {
        Routes["POST /user/login"] = Login;
        Routes["GET /user/logout"] = r => WithUser(r, (token, _) => { users.Remove(token); return Ok(); });
        Routes["GET /user/verify"] = Verify;
        Routes["GET /user/credentials"] = r => WithUser(r, (_, u) => Credentials(r, u));
        Routes["GET /user/counters"] = r => WithUser(r, (_, u) => Reply.Json(new { result = "OK", rx = u.Rx, tx = u.Tx }));
        Routes["GET /user/isVpn"] = r => { lock (sync) return Reply.Json(new { result = wireguardSessions.Count > 0 ? "OK" : "NOT_FOUND" }); };
        Routes["GET /user/config"] = r => Reply.Json(new Dictionary<string, string> { ["backend_url"] = BaseUri.ToString() });
        Routes["GET /user/remainingTraffic"] = r => WithUser(r, (_, u) => RemainingTraffic(u));
        Routes["GET /user/remoteConfig"] = r => WithUser(r, (_, u) => RemoteConfig(r));
        Routes["POST /user/purchase"] = r => WithUser(r, (_, _) =>
            Reply.Json(new { result = "INVALID", error = "The purchase could not be verified." }));
        Routes["GET /user/current"] = r => WithUser(r, (_, u) => Reply.Json(new { result = "OK", subscriber = Subscriber(u) }));
        Routes["GET /user/provide"] = r => WithUser(r, (_, u) => Provide(r));
        Routes["POST /user/feedback"] = r => WithUser(r, (_, _) => AddFeedback(r));
        Routes["GET /user/locations"] = r => WithUser(r, (_, _) => Reply.Json(new
        {
            result = "OK",
            locations = Locations.Select(name => new { name }),
            dns_servers = Array.Empty<object>(),
            profiles = Array.Empty<object>()
        }));
        Routes["GET /{carrier}/{file}/{hash}"] = RemoteFile;
        Routes["POST /wireguard/connect"] = WireguardConnect;
        Routes["POST /wireguard/update"] = r => WireguardSession(r, remove: false);
        Routes["POST /wireguard/watch"] = r => WireguardSession(r, remove: false);
        Routes["POST /wireguard/disconnect"] = r => WireguardSession(r, remove: true);
    }

    private static Reply Ok() => Reply.Json(new { result = "OK" });

    private static Reply Fail(string result, string error, int status = 400) => Reply.Json(new { result, error }, status);

    private static string NewSecret() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

    /// <summary>Runs the route for the user the bearer token names, counting the traffic.</summary>
    private Reply WithUser(Request request, Func<string, User, Reply> route)
    {
        lock (sync)
        {
            string? token = request.BearerToken;
            if (token == null || !users.TryGetValue(token, out User? user))
            {
                return Fail("NOT_AUTHORIZED", "Missing or unknown access token.", 401);
            }

            Reply reply = route(token, user);
            user.Tx += request.Path.Length + request.Body.Length;
            user.Rx += reply.Body.Length;
            return reply;
        }
    }

    private Reply Login(Request request)
    {
        var form = request.Form;
        string method = form["auth_method"] ?? "anonymous";
        if (method != "anonymous" && string.IsNullOrEmpty(form["access_token"]))
        {
            return Fail("BAD_REQUEST", $"auth_method '{method}' needs an access_token.");
        }

        if (string.IsNullOrEmpty(form["device_id"]))
        {
            return Fail("INVALID_DEVICE_ID", "device_id is required.");
        }

        lock (sync)
        {
            var user = new User
            {
                Id = nextUserId++,
                AuthMethod = method,
                CarrierId = form["carrier_id"]
            };
            string token = NewSecret();
            users[token] = user;
            return Reply.Json(new { result = "OK", access_token = token, subscriber = Subscriber(user) });
        }
    }

    private object Subscriber(User user) => new
    {
        id = user.Id,
        name = $"{user.AuthMethod}-{user.Id}",
        carrier_id = user.CarrierId,
        activated_devices = users.Values.Count(u => u == user),
        active_sessions = wireguardSessions.Values.Count(name => name == user.VpnUserName),
        bundle = new { id = 1, name = "default", devices_limit = 5, sessions_limit = 5 },
        purchases = Array.Empty<object>(),
        social = new { }
    };

    private Reply Verify(Request request)
    {
        lock (sync)
        {
            bool known = users.Values.Any(u => u.VpnUserName != null
                && u.VpnUserName == request.Query["username"] && u.VpnPassword == request.Query["password"]);
            return known ? Ok() : Fail("NOT_AUTHORIZED", "Unknown user name or password.", 401);
        }
    }

    private Reply Credentials(Request request, User user)
    {
        string? country = request.Query["country"];
        if (country != null && !Locations.Contains(country))
        {
            return Fail("NOT_FOUND", $"No location '{country}'.", 404);
        }

        user.VpnUserName ??= $"vpn{user.Id}";
        user.VpnPassword ??= NewSecret();

        return Reply.Json(new
        {
            result = "OK",
            ip = "127.0.0.1",
            port = Port.ToString(),
            username = user.VpnUserName,
            password = user.VpnPassword,
            country = country ?? Locations.FirstOrDefault(),
            name = country ?? "optimal",
            cert = request.Query["cert"] == "True",
            protocol = request.Query["type"] ?? "hydra-tcp"
        });
    }

    private Reply RemainingTraffic(User user)
    {
        return TrafficLimit - user.Rx - user.Tx > 0
            ? Ok()
            : Fail("TRAFFIC_EXCEED", "The traffic limit is used up.", 403);
    }

    private Reply RemoteConfig(Request request)
    {
        string prefix = (request.Query["carrier_id"] ?? string.Empty) + "/";
        string? Hash(string file) => remoteFiles.Keys
            .Where(k => k.StartsWith(prefix + file + "/", StringComparison.Ordinal))
            .Select(k => k[(prefix.Length + file.Length + 1)..]).LastOrDefault();

        return Reply.Json(new
        {
            result = "OK",
            application = new { backend_urls = new[] { new { url = BaseUri.ToString() } } },
            files = new { bpl = Hash("bpl"), cnl = Hash("cnl") }
        });
    }

    private Reply Provide(Request request)
    {
        string? location = request.Query["location"];
        if (!string.IsNullOrEmpty(location) && !Locations.Contains(location))
        {
            return Fail("NOT_FOUND", $"No location '{location}'.", 404);
        }

        return request.Query["hydra_routes"] == "True"
            ? Reply.Json(new { result = "OK", hydra_routes = new { location = location ?? "optimal", servers = new[] { "127.0.0.1" } } })
            : Ok();
    }

    private Reply AddFeedback(Request request)
    {
        string? text = request.Query["feedback"];
        if (string.IsNullOrEmpty(text))
        {
            return Fail("BAD_REQUEST", "feedback is empty.");
        }

        Feedback.Add(text);
        return Ok();
    }

    private Reply RemoteFile(Request request)
    {
        string key = $"{request.Segments["carrier"]}/{request.Segments["file"]}/{request.Segments["hash"]}";
        lock (sync)
        {
            return remoteFiles.TryGetValue(key, out string? content)
                ? new Reply(200, content, "text/plain")
                : Fail("NOT_FOUND", $"No file {key}.", 404);
        }
    }

    private Reply WireguardConnect(Request request)
    {
        if (request.Json is not JsonElement json)
        {
            return Fail("BAD_REQUEST", "The body is not a JSON object.");
        }

        string? Field(string name) => json.TryGetProperty(name, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : null;

        lock (sync)
        {
            User? user = users.Values.FirstOrDefault(u => u.VpnUserName != null
                && u.VpnUserName == Field("username") && u.VpnPassword == Field("password"));
            if (user == null)
            {
                return Fail("NOT_AUTHORIZED", "Unknown user name or password.", 401);
            }

            if (string.IsNullOrEmpty(Field("client_public_key")))
            {
                return Fail("BAD_REQUEST", "client_public_key is required.");
            }

            string sessionId = NewSecret();
            wireguardSessions[sessionId] = user.VpnUserName!;
            return Reply.Json(new { result = "OK", session_id = sessionId });
        }
    }

    private Reply WireguardSession(Request request, bool remove)
    {
        string? sessionId = request.Json is JsonElement json && json.TryGetProperty("session_id", out JsonElement e) ? e.GetString() : null;

        lock (sync)
        {
            if (sessionId == null || !wireguardSessions.ContainsKey(sessionId))
            {
                return Fail("SESSION_NOT_FOUND", "No such session.", 404);
            }

            if (remove) wireguardSessions.Remove(sessionId);
            return Ok();
        }
    }
}
