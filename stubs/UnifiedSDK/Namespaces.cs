// Stand-in for the VPN SDK's (UnifiedSDK) namespaces that the VPN manager only imports: one marker
// type each, so the using directives resolve.

namespace UnifiedSDK.Core
{
    public static class UnifiedSdkNamespaceCore
    {
    }
}

namespace UnifiedSDK.Core.Crypto
{
    public static class UnifiedSdkNamespaceCoreCrypto
    {
    }
}

namespace UnifiedSDK.Core.Errors
{
    public static class UnifiedSdkNamespaceCoreErrors
    {
    }
}

namespace UnifiedSDK.Core.Exceptions
{
    public static class UnifiedSdkNamespaceCoreExceptions
    {
    }
}

namespace UnifiedSDK.Core.LocalData
{
    public static class UnifiedSdkNamespaceCoreLocalData
    {
    }
}

namespace UnifiedSDK.Core.Model.Auth
{
    public static class UnifiedSdkNamespaceCoreModelAuth
    {
    }
}

namespace UnifiedSDK.Core.Model.Database
{
    public static class UnifiedSdkNamespaceCoreModelDatabase
    {
    }
}

namespace UnifiedSDK.Core.Model.Database.Vpn
{
    public static class UnifiedSdkNamespaceCoreModelDatabaseVpn
    {
    }
}

namespace UnifiedSDK.Core.Model.Notifications
{
    public static class UnifiedSdkNamespaceCoreModelNotifications
    {
    }
}

namespace UnifiedSDK.Core.NDK
{
    public static class UnifiedSdkNamespaceCoreNDK
    {
    }
}

namespace UnifiedSDK.Core.RPC.Account
{
    public static class UnifiedSdkNamespaceCoreRPCAccount
    {
    }
}

namespace UnifiedSDK.Core.RPC.Gateway
{
    public static class UnifiedSdkNamespaceCoreRPCGateway
    {
    }
}

namespace UnifiedSDK.Core.RPC.Gateway.Account
{
    public static class UnifiedSdkNamespaceCoreRPCGatewayAccount
    {
    }
}

namespace UnifiedSDK.Core.RPC.Gateway.License
{
    public static class UnifiedSdkNamespaceCoreRPCGatewayLicense
    {
    }
}

namespace UnifiedSDK.Core.RPC.Gateway.Security
{
    public static class UnifiedSdkNamespaceCoreRPCGatewaySecurity
    {
    }
}

namespace UnifiedSDK.Core.RPC.SDKControl
{
    public static class UnifiedSdkNamespaceCoreRPCSDKControl
    {
    }
}

namespace UnifiedSDK.Core.RPC.SDKUpdate
{
    public static class UnifiedSdkNamespaceCoreRPCSDKUpdate
    {
    }
}

namespace UnifiedSDK.Core.RPC.ServiceMonitor
{
    public static class UnifiedSdkNamespaceCoreRPCServiceMonitor
    {
    }
}

namespace UnifiedSDK.Core.Rest.Auth
{
    public static class UnifiedSdkNamespaceCoreRestAuth
    {
    }
}

namespace UnifiedSDK.Core.SDK
{
    public static class UnifiedSdkNamespaceCoreSDK
    {
    }
}

namespace UnifiedSDK.Core.SDKLogger
{
    public static class UnifiedSdkNamespaceCoreSDKLogger
    {
    }
}

namespace UnifiedSDK.Core.SDKNetwork
{
    public static class UnifiedSdkNamespaceCoreSDKNetwork
    {
    }
}

namespace UnifiedSDK.Core.SDKNetwork.CORSConfig.Model.Enums
{
    public static class UnifiedSdkNamespaceCoreSDKNetworkCORSConfigModelEnums
    {
    }
}

namespace UnifiedSDK.Core.SDKNetwork.PSTun2Socks.Model.Enums
{
    public static class UnifiedSdkNamespaceCoreSDKNetworkPSTun2SocksModelEnums
    {
    }
}

namespace UnifiedSDK.Core.Service.Auth.Model.Request
{
    public static class UnifiedSdkNamespaceCoreServiceAuthModelRequest
    {
    }
}

namespace UnifiedSDK.Core.Services
{
    public static class UnifiedSdkNamespaceCoreServices
    {
    }
}

namespace UnifiedSDK.Core.Shared.Model.MenuServices
{
    public static class UnifiedSdkNamespaceCoreSharedModelMenuServices
    {
    }
}

namespace UnifiedSDK.Core.System.RemoteResources
{
    public static class UnifiedSdkNamespaceCoreSystemRemoteResources
    {
    }
}

namespace UnifiedSDK.Core.System.Shell
{
    public static class UnifiedSdkNamespaceCoreSystemShell
    {
    }
}

namespace UnifiedSDK.Core.Utils
{
    public static class UnifiedSdkNamespaceCoreUtils
    {
    }
}

namespace UnifiedSDK.Core.Utils.Net
{
    public static class UnifiedSdkNamespaceCoreUtilsNet
    {
    }
}

namespace UnifiedSDK.Core.Utils.Retry
{
    public static class UnifiedSdkNamespaceCoreUtilsRetry
    {
    }
}

namespace UnifiedSDK.Net.Http
{
    public static class UnifiedSdkNamespaceNetHttp
    {
    }
}

namespace UnifiedSDK.SDKs.VPN
{
    public static class UnifiedSdkNamespaceSDKsVPN
    {
    }
}

namespace UnifiedSDK.Service.Bridge
{
    public static class UnifiedSdkNamespaceServiceBridge
    {
    }
}

namespace UnifiedSDK.Service.Bridge.Models.Responses
{
    public static class UnifiedSdkNamespaceServiceBridgeModelsResponses
    {
    }
}

namespace UnifiedSDK.Tools
{
    public static class UnifiedSdkNamespaceTools
    {
    }
}

namespace UnifiedSDK.Utils.Net
{
    public static class UnifiedSdkNamespaceUtilsNet
    {
    }
}
