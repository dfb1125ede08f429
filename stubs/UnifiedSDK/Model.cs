// Stand-in for the VPN SDK's (UnifiedSDK) request, response, model, enum and event types: the
// members the VPN manager uses, as plain data.
using System.Collections.Generic;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Core.Model.Enums;

namespace UnifiedSDK.Core.Model.Enums
{
    /// <summary>
    /// Results the SDK reports. Several spellings name the same result; 0 is no result at all.
    /// </summary>
    public enum ResponseResult
    {
        Unhandled = 0,
        OK = 1,
        Success = OK,
        SUCCESS = OK,
        NOT_AUTHORIZED,
        UNAUTHORIZED,
        NoAuth,
        DEVICES_EXCEED,
        SESSIONS_EXCEED,
        NOT_FOUND,
        INVALID,
        FORBIDDEN,
        Forbidden = FORBIDDEN,
        RequestForbidden,
        SERVER_UNAVAILABLE,
        ErrorService,
        ServersFailed,
        CouldNotConnectToServer,
        Timeout,
        RequestTimedout,
        TRAFFIC_EXCEED,
        TrafficExceed = TRAFFIC_EXCEED,
        SESSION_TRAFFIC_EXCEED,
        INTERNAL_SERVER_ERROR,
        UNLIMITED,
        TrafficUnlimited = UNLIMITED,
        FAKE_UNLIMITED = UNLIMITED,
        USER_SUSPENDED,
        BAD_REQUEST,
        OAUTH_ERROR,
        REQUEST_LIMIT_EXCEEDED,
        erTooManyRequest = REQUEST_LIMIT_EXCEEDED,
        CARRIER_DISABLED,
        AUTH_FAILED,
        INVALID_DEVICE_ID,
        FEATURE_NOT_FOUND,
        UNSUPPORTED_VERSION,
        SESSION_NOT_FOUND,
        INVALID_TOKEN,
        InvalidToken = INVALID_TOKEN,
        TokenTooOld,
        InvalidOperationalState,
        NoRefreshToken,
        NotInitialized,
        Banned
    }

    public enum LogLevel { None, Verbose, Debug, Info, Warn, Error, Fatal, Off }

    public enum Protocol { TCP, Wireguard }

    public enum AuthenticationMethod { Anonymous }

    public enum OperationalState { Disconnected, Connecting, Connected, Disconnecting, Disabled }

    public enum OperationalError { Unknown, ProcessCrashed, ReadWriteError, ConnectionTimeout, ClosedByPeer, ServerBusy }

    public enum MessageFormat { JSON }

    [global::System.Flags]
    public enum ServiceEvents { ALL = 0xFFFF }
}

namespace UnifiedSDK.Core.Model
{
    public class LocationLabels
    {
        public string Country { get; set; }
        public string City { get; set; }
    }

    public class Location
    {
        public string LocationId { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string CountryCode { get; set; }
        public string City { get; set; }
        public string Description { get; set; }
        public LocationLabels Labels { get; set; }
    }

    public class VpnNode
    {
        public string LocationId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>No location chosen: the service picks one.</summary>
    public class OptimalLocationNode : VpnNode
    {
    }
}

namespace UnifiedSDK.Core.Model.EventArgs
{
    public class StateChangedEventArgs : global::System.EventArgs
    {
        public OperationalState State { get; set; }
    }

    public class TrafficChangedEventArgs : global::System.EventArgs
    {
        public long TrafficUsed { get; set; }
    }

    public class ProcessExitedEventArgs : global::System.EventArgs
    {
        public int ExitCode { get; set; }
    }

    public class ErrorOccurredEventArgs : global::System.EventArgs
    {
        public OperationalError Error { get; set; }
        public string Message { get; set; }
    }
}

namespace UnifiedSDK.Core.RPC
{
    public class MethodResponse
    {
        public ResponseResult Result { get; set; }
        public string Message { get; set; }

        public void CopyFrom(MethodResponse other)
        {
            Result = other.Result;
            Message = other.Message;
        }
    }

    public class EmptyRequest
    {
        public static EmptyRequest Empty { get; } = new EmptyRequest();
    }

    /// <summary>Names the pipe the SDK and its service talk over.</summary>
    public class PipeOptions
    {
        public string PipeName { get; private set; }

        public static PipeOptions CreateWithDynamicNaming(string regPath)
        {
            return new PipeOptions { PipeName = regPath };
        }
    }

    public class SdkErrorResponse
    {
        public MethodResponse Error { get; set; }
    }

    /// <summary>An error the service answered with; Response.Error carries its result and message.</summary>
    public class SdkException : global::System.Exception
    {
        public SdkErrorResponse Response { get; }

        public SdkException(ResponseResult result, string message) : base(message)
        {
            Response = new SdkErrorResponse { Error = new MethodResponse { Result = result, Message = message } };
        }
    }
}

namespace UnifiedSDK.Core.RPC.Firewall
{
    public class UpdateBypassDomainsRequest
    {
        public List<string> Domains { get; set; }
    }

    public class FirewallRequest
    {
        public EmptyRequest Enable { get; set; }
        public EmptyRequest Disable { get; set; }
        public UpdateBypassDomainsRequest UpdateBypassDomains { get; set; }
    }
}

namespace UnifiedSDK.Core.RPC.Vpn
{
    public class InitializeRequest
    {
        public string BaseUri { get; set; }
        public string AppVersion { get; set; }
        public string CarrierId { get; set; }
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public MessageFormat EventMessageFormat { get; set; }
        public ServiceEvents Events { get; set; }
    }

    public class LoginRequest
    {
        public string Method { get; set; }
        public string Token { get; set; }
    }

    public class LoginResponse : MethodResponse
    {
        public string AccessToken { get; set; }
        public string Name { get; set; }
    }

    public class LogoutResponse : MethodResponse
    {
    }

    public class GetLocationsRequest
    {
        public string AccessToken { get; set; }
        public Protocol Protocol { get; set; }
    }

    public class GetLocationsResponse : MethodResponse
    {
        public List<Location> Locations { get; set; }
        public List<VpnNode> VpnCustomLocations { get; set; }
    }

    public class VpnCredentials
    {
        public string HydraRoutesJson { get; set; }
        public VpnNode VpnNode { get; set; }
        public string ServerName { get; set; }
    }

    public class GetCredentialsRequest
    {
        public string AccessToken { get; set; }
        public VpnNode VpnNode { get; set; }
        public bool WithCertificate { get; set; }
        public Protocol Protocol { get; set; }
    }

    public class GetCredentialsResponse : MethodResponse
    {
        public VpnCredentials Credentials { get; set; }
    }

    public class StartVpnRequest
    {
        public string AccessToken { get; set; }
        public VpnCredentials Credentials { get; set; }
        public bool EnableKillSwitch { get; set; }
        public bool EnableTunnelLogging { get; set; }
        public bool WaitConnected { get; set; }
        public VpnNode VpnNode { get; set; }
    }

    public class StartVpnResponse : MethodResponse
    {
    }

    public class GetRemainingTrafficRequest
    {
        public string AccessToken { get; set; }
    }

    public class GetRemainingTrafficResponse : MethodResponse
    {
        public bool IsUnlimited { get; set; }
        public long TrafficLimit { get; set; }
        public long TrafficRemaining { get; set; }
        public long TrafficStart { get; set; }
        public long TrafficUsed { get; set; }
    }

    public class GetConnectionStateResponse : MethodResponse
    {
        public OperationalState OperationalState { get; set; }
    }

    public class GetConnectedServerInfoResponse : MethodResponse
    {
        public string IPv4 { get; set; }
        public string Name { get; set; }
        public string Country { get; set; }
    }
}
