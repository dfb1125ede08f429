// Stand-in for the backend servers (sign-in and VPN provisioning service): a plain HTTP server on
// 127.0.0.1 that answers each route from what the request carries and from its in-memory state.
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

namespace BackendServer;

/// <summary>One request as the routes see it.</summary>
public sealed class Request
{
    public required string Method { get; init; }
    public required string Path { get; init; }
    public required NameValueCollection Query { get; init; }
    public required NameValueCollection Headers { get; init; }
    public required string Body { get; init; }
    /// <summary>Values of the {name} segments of the matched route.</summary>
    public Dictionary<string, string> Segments { get; } = new();

    /// <summary>The token of an "Authorization: Bearer" header, or null.</summary>
    public string? BearerToken
    {
        get
        {
            string? header = Headers["Authorization"];
            return header != null && header.StartsWith("Bearer ", StringComparison.Ordinal) ? header[7..] : null;
        }
    }

    /// <summary>The body parsed as a form (application/x-www-form-urlencoded).</summary>
    public NameValueCollection Form => HttpUtility.ParseQueryString(Body);

    /// <summary>The body parsed as a JSON object; null when it is not one.</summary>
    public JsonElement? Json
    {
        get
        {
            try
            {
                JsonElement root = JsonDocument.Parse(Body).RootElement;
                return root.ValueKind == JsonValueKind.Object ? root : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}

/// <summary>What a route answers.</summary>
public sealed record Reply(int Status, string Body, string ContentType = "application/json")
{
    public static Reply Json(object value, int status = 200) => new(status, JsonSerializer.Serialize(value));
}

public sealed partial class StandInServer : IDisposable
{
    private readonly HttpListener listener = new();
    private readonly object sync = new();

    /// <summary>
    /// The route table: "METHOD /path" to handler. A path segment written {name} matches any one
    /// segment. Add a route with one line: Routes["POST /oauth/token"] = OAuthToken;
    /// </summary>
    public Dictionary<string, Func<Request, Reply>> Routes { get; } = new();

    public StandInServer(int port)
    {
        Port = port;
        BaseUri = new Uri($"http://127.0.0.1:{port}/");
        listener.Prefixes.Add(BaseUri.ToString());
        AddUserRoutes();
        AddAnalyticsRoutes();
        AddOAuthRoutes();
    }

    public int Port { get; }

    public Uri BaseUri { get; }

    /// <summary>Every request served, as "METHOD /path?query", for checks.</summary>
    public List<string> RequestLog { get; } = new();

    public void Start()
    {
        listener.Start();
        _ = Task.Run(AcceptLoop);
    }

    public void Dispose()
    {
        if (listener.IsListening) listener.Stop();
        listener.Close();
    }

    private async Task AcceptLoop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync().ConfigureAwait(false);
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }
            catch (HttpListenerException)
            {
                continue;
            }

            _ = Task.Run(() => Serve(context));
        }
    }

    private void Serve(HttpListenerContext context)
    {
        HttpListenerRequest http = context.Request;
        string body;
        using (var reader = new StreamReader(http.InputStream, http.ContentEncoding))
        {
            body = reader.ReadToEnd();
        }

        var request = new Request
        {
            Method = http.HttpMethod,
            Path = http.Url!.AbsolutePath,
            Query = HttpUtility.ParseQueryString(http.Url.Query),
            Headers = http.Headers,
            Body = body
        };

        Reply reply;
        try
        {
            Func<Request, Reply>? route = FindRoute(request);
            reply = route == null
                ? Reply.Json(new { result = "NOT_FOUND", error = $"No route {request.Method} {request.Path}" }, 404)
                : route(request);
        }
        catch (Exception e)
        {
            reply = Reply.Json(new { result = "INTERNAL_SERVER_ERROR", error = e.Message }, 500);
        }

        lock (sync)
        {
            RequestLog.Add($"{request.Method} {http.Url.PathAndQuery}");
        }

        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(reply.Body);
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.ContentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }
        catch (HttpListenerException)
        {
            // The client went away (cancelled or timed out).
        }
    }

    private Func<Request, Reply>? FindRoute(Request request)
    {
        string[] path = request.Path.Trim('/').Split('/');

        foreach ((string key, Func<Request, Reply> handler) in Routes)
        {
            string[] parts = key.Split(' ', 2);
            string[] pattern = parts[1].Trim('/').Split('/');
            if (parts[0] != request.Method || pattern.Length != path.Length) continue;

            request.Segments.Clear();
            bool match = true;
            for (int i = 0; i < pattern.Length && match; i++)
            {
                if (pattern[i].StartsWith('{') && pattern[i].EndsWith('}'))
                    request.Segments[pattern[i][1..^1]] = Uri.UnescapeDataString(path[i]);
                else
                    match = pattern[i] == path[i];
            }

            if (match) return handler;
        }

        return null;
    }
}
