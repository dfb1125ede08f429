// Stand-in for the analytics collector (a tracking service): records each hit the console posts
// and answers 200 with an empty body; GET lists the recorded hit bodies, one per line, for checks.
namespace BackendServer;

public sealed partial class StandInServer
{
    /// <summary>Bodies of the analytics hits received, in arrival order.</summary>
    private readonly List<string> analyticsHits = new();

    private void AddAnalyticsRoutes()
    {
        Routes["POST /collect"] = r =>
        {
            lock (sync) analyticsHits.Add(r.Body);
            return new Reply(200, "", "text/plain");
        };
        Routes["GET /collect"] = r =>
        {
            lock (sync) return new Reply(200, string.Join("\n", analyticsHits), "text/plain");
        };
    }
}
