// Stand-in for the VPN SDK (UnifiedSDK.SDK) and for what it drives: the VPN service it talks to over a
// named pipe and the tunnel (a device). Plain stand-in: the service is kept in memory (VpnService), so
// its state outlives each SDK client the way the Windows service outlives its clients.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Core.Model.EventArgs;
using UnifiedSDK.Core.RPC;
using UnifiedSDK.Core.RPC.Firewall;
using UnifiedSDK.Core.RPC.Vpn;
using UnifiedSDK.Service;

namespace UnifiedSDK
{
    public class SDK : IDisposable
    {
        private readonly PipeOptions pipeOptions;
        private readonly Microsoft.Extensions.Logging.ILogger<SDK> logger;
        private bool initialized;
        private bool disposed;

        public event EventHandler<StateChangedEventArgs> StateChanged;
        public event EventHandler<ProcessExitedEventArgs> ProcessExited;
        public event EventHandler<ErrorOccurredEventArgs> ErrorOccurred;
        public event EventHandler<TrafficChangedEventArgs> TrafficChanged;

        public SDK(PipeOptions options, Microsoft.Extensions.Logging.ILogger<SDK> logger)
        {
            pipeOptions = options;
            this.logger = logger;
            VpnService.Attach(this);
        }

        public MethodResponse Initialize(InitializeRequest request)
        {
            if (string.IsNullOrEmpty(request?.BaseUri) || string.IsNullOrEmpty(request.DeviceId))
            {
                return new MethodResponse { Result = ResponseResult.INVALID, Message = "INVALID: base uri and device id are required" };
            }
            initialized = true;
            return new MethodResponse { Result = ResponseResult.OK, Message = "OK" };
        }

        // The service's log level, analytics and firewall are not modelled: nothing reads them back.
        public void ConfigureLogLevel(LogLevel level)
        {
        }

        public void SetAnalyticsEnabled(bool enabled)
        {
        }

        public void ConfigureFirewall(FirewallRequest request)
        {
            Check();
        }

        public Task<LoginResponse> LoginAsync(LoginRequest request)
        {
            return Run(() => VpnService.Login(request));
        }

        public Task<LogoutResponse> LogoutAsync(string accessToken)
        {
            return Run(() => VpnService.Logout(accessToken));
        }

        public Task<GetLocationsResponse> GetLocationsAsync(GetLocationsRequest request)
        {
            return Run(() => VpnService.GetLocations(request));
        }

        public Task<GetCredentialsResponse> GetCredentialsAsync(GetCredentialsRequest request)
        {
            return Run(() => VpnService.GetCredentials(request));
        }

        public Task<StartVpnResponse> StartVpnAsync(StartVpnRequest request)
        {
            return Run(() => VpnService.StartVpn(request));
        }

        public Task<bool> StopVpnAsync(CancellationToken token)
        {
            return Run(() => VpnService.StopVpn());
        }

        public Task<GetRemainingTrafficResponse> GetRemainingTrafficAsync(GetRemainingTrafficRequest request)
        {
            return Run(() => VpnService.GetRemainingTraffic(request));
        }

        public Task<GetConnectionStateResponse> GetConnectionStateAsync()
        {
            return Run(() => new GetConnectionStateResponse { Result = ResponseResult.OK, OperationalState = VpnService.State });
        }

        public Task<GetConnectedServerInfoResponse> GetConnectedServerInfoAsync(CancellationToken token)
        {
            return Run(() => VpnService.GetConnectedServerInfo());
        }

        public Task<bool> GetKillSwitchStateAsync()
        {
            return Run(() => VpnService.KillSwitchEnabled);
        }

        public Task<MethodResponse> EnableKillSwitchAsync()
        {
            return Run(() => VpnService.SetKillSwitch(true));
        }

        public Task<MethodResponse> DisableKillSwitchAsync()
        {
            return Run(() => VpnService.SetKillSwitch(false));
        }

        public void Dispose()
        {
            disposed = true;
            VpnService.Detach(this);
        }

        internal void RaiseStateChanged(OperationalState state)
        {
            StateChanged?.Invoke(this, new StateChangedEventArgs { State = state });
        }

        private void Check()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(SDK));
            }
            if (!initialized)
            {
                throw new SdkException(ResponseResult.NotInitialized, "SDK is not initialized");
            }
        }

        // Each call is a request to the service: it answers on another thread, and an error it
        // answers with faults the task with an SdkException.
        private Task<T> Run<T>(Func<T> call)
        {
            return Task.Run(() =>
            {
                Check();
                return call();
            });
        }
    }
}

namespace UnifiedSDK.Service
{
    /// <summary>
    /// The VPN service and its tunnel, in memory. A host fills Locations and the traffic plan.
    /// </summary>
    public static class VpnService
    {
        private static readonly object sync = new object();
        private static readonly List<SDK> clients = new List<SDK>();
        private static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private static VpnCredentials connectedCredentials;

        public static List<Location> Locations { get; } = new List<Location>();
        public static OperationalState State { get; private set; } = OperationalState.Disconnected;
        public static bool KillSwitchEnabled { get; private set; }
        public static bool TrafficUnlimited { get; set; }
        public static long TrafficLimit { get; set; }
        public static long TrafficUsed { get; set; }
        public static long TrafficStart { get; set; }
        /// <summary>How long the tunnel takes to come up after StartVpn.</summary>
        private const int ConnectDelayMilliseconds = 200;

        /// <summary>Adds a location with one server, e.g. ("Germany", "DE", "de", "Frankfurt").</summary>
        public static void AddLocation(string name, string shortName, string countryCode, string city)
        {
            lock (sync)
            {
                Locations.Add(new Location
                {
                    LocationId = shortName + "-" + (Locations.Count + 1),
                    Name = name,
                    ShortName = shortName,
                    CountryCode = countryCode,
                    City = city,
                    Description = name + " (" + city + ")",
                    Labels = new LocationLabels { Country = shortName, City = city }
                });
            }
        }

        /// <summary>Back to a stopped service with no sessions, locations or traffic.</summary>
        public static void Reset()
        {
            lock (sync)
            {
                Locations.Clear();
                sessions.Clear();
                clients.Clear();
                connectedCredentials = null;
                State = OperationalState.Disconnected;
                KillSwitchEnabled = false;
                TrafficUnlimited = false;
                TrafficLimit = 0;
                TrafficUsed = 0;
                TrafficStart = 0;
            }
        }

        internal static void Attach(SDK client)
        {
            lock (sync)
            {
                clients.Add(client);
            }
        }

        internal static void Detach(SDK client)
        {
            lock (sync)
            {
                clients.Remove(client);
            }
        }

        internal static LoginResponse Login(LoginRequest request)
        {
            bool anonymous = request.Method == AuthenticationMethod.Anonymous.ToString();
            if (!anonymous && string.IsNullOrEmpty(request.Token))
            {
                throw new SdkException(ResponseResult.NOT_AUTHORIZED, "NOT_AUTHORIZED: a token is required for method " + request.Method);
            }
            lock (sync)
            {
                string accessToken = Guid.NewGuid().ToString("N");
                string name = anonymous ? "anonymous" : request.Method + "-user";
                sessions[accessToken] = name;
                return new LoginResponse { Result = ResponseResult.OK, Message = "OK", AccessToken = accessToken, Name = name };
            }
        }

        internal static LogoutResponse Logout(string accessToken)
        {
            lock (sync)
            {
                CheckSession(accessToken);
                sessions.Remove(accessToken);
            }
            return new LogoutResponse { Result = ResponseResult.OK, Message = "OK" };
        }

        internal static GetLocationsResponse GetLocations(GetLocationsRequest request)
        {
            lock (sync)
            {
                CheckSession(request.AccessToken);
                return new GetLocationsResponse
                {
                    Result = ResponseResult.OK,
                    Message = "OK",
                    Locations = Locations.ToList(),
                    VpnCustomLocations = Locations.Select(l => new VpnNode { LocationId = l.LocationId, Name = l.Name }).ToList()
                };
            }
        }

        internal static GetCredentialsResponse GetCredentials(GetCredentialsRequest request)
        {
            lock (sync)
            {
                CheckSession(request.AccessToken);
                Location location = request.VpnNode is OptimalLocationNode || request.VpnNode == null
                    ? Locations.FirstOrDefault()
                    : Locations.FirstOrDefault(l => l.LocationId == request.VpnNode.LocationId);
                if (location == null)
                {
                    throw new SdkException(ResponseResult.NOT_FOUND, "NOT_FOUND: no server for the requested location");
                }
                string serverName = location.CountryCode + "-" + location.City.ToLowerInvariant().Replace(' ', '-') + "-1";
                string routes = "{\"default\":{\"sections\":[{\"servers\":[{\"name\":\"" + serverName + "\",\"labels\":{\"server_city\":\""
                    + location.City + "\",\"server_country\":\"" + location.CountryCode + "\",\"server_name\":\"" + serverName + "\"},\"ips\":[\"127.0.0.1\"]}]}]}}";
                return new GetCredentialsResponse
                {
                    Result = ResponseResult.OK,
                    Message = "OK",
                    Credentials = new VpnCredentials { HydraRoutesJson = routes, ServerName = serverName, VpnNode = new VpnNode { LocationId = location.LocationId, Name = location.Name } }
                };
            }
        }

        internal static StartVpnResponse StartVpn(StartVpnRequest request)
        {
            List<SDK> targets;
            lock (sync)
            {
                CheckSession(request.AccessToken);
                if (request.Credentials == null)
                {
                    throw new SdkException(ResponseResult.BAD_REQUEST, "BAD_REQUEST: credentials are required");
                }
                if (!TrafficUnlimited && TrafficUsed >= TrafficLimit)
                {
                    throw new SdkException(ResponseResult.TRAFFIC_EXCEED, "TRAFFIC_EXCEED: no traffic left");
                }
                if (State == OperationalState.Connected || State == OperationalState.Connecting)
                {
                    throw new SdkException(ResponseResult.InvalidOperationalState, "The tunnel is already " + State);
                }
                connectedCredentials = request.Credentials;
                KillSwitchEnabled = request.EnableKillSwitch;
                State = OperationalState.Connecting;
                targets = clients.ToList();
            }
            targets.ForEach(c => c.RaiseStateChanged(OperationalState.Connecting));
            Task.Delay(ConnectDelayMilliseconds).ContinueWith(_ =>
            {
                lock (sync)
                {
                    if (State != OperationalState.Connecting)
                    {
                        return;
                    }
                    State = OperationalState.Connected;
                }
                targets.ForEach(c => c.RaiseStateChanged(OperationalState.Connected));
            });
            return new StartVpnResponse { Result = ResponseResult.OK, Message = "OK" };
        }

        internal static bool StopVpn()
        {
            List<SDK> targets;
            lock (sync)
            {
                if (State == OperationalState.Disconnected)
                {
                    return true;
                }
                State = OperationalState.Disconnected;
                connectedCredentials = null;
                targets = clients.ToList();
            }
            targets.ForEach(c => c.RaiseStateChanged(OperationalState.Disconnected));
            return true;
        }

        internal static GetRemainingTrafficResponse GetRemainingTraffic(GetRemainingTrafficRequest request)
        {
            lock (sync)
            {
                CheckSession(request.AccessToken);
                return new GetRemainingTrafficResponse
                {
                    Result = ResponseResult.OK,
                    Message = "OK",
                    IsUnlimited = TrafficUnlimited,
                    TrafficLimit = TrafficLimit,
                    TrafficUsed = TrafficUsed,
                    TrafficStart = TrafficStart,
                    TrafficRemaining = Math.Max(0, TrafficLimit - TrafficUsed)
                };
            }
        }

        internal static GetConnectedServerInfoResponse GetConnectedServerInfo()
        {
            lock (sync)
            {
                if (State != OperationalState.Connected || connectedCredentials == null)
                {
                    return new GetConnectedServerInfoResponse { Result = ResponseResult.InvalidOperationalState, Message = "Not connected" };
                }
                Location location = Locations.FirstOrDefault(l => l.LocationId == connectedCredentials.VpnNode.LocationId);
                return new GetConnectedServerInfoResponse { Result = ResponseResult.OK, Message = "OK", IPv4 = "127.0.0.1", Name = connectedCredentials.ServerName, Country = location?.CountryCode };
            }
        }

        internal static MethodResponse SetKillSwitch(bool enabled)
        {
            lock (sync)
            {
                KillSwitchEnabled = enabled;
            }
            return new MethodResponse { Result = ResponseResult.OK, Message = "OK" };
        }

        private static void CheckSession(string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken) || !sessions.ContainsKey(accessToken))
            {
                throw new SdkException(ResponseResult.INVALID_TOKEN, "access token is unknown or expired");
            }
        }
    }
}
