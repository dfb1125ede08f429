/*
 * Adds no members, so its contract is exactly IVpnClient's.
 */
namespace Hydra.Sdk.Vpn.Service
{
    public interface IHydraVpnClient : IVpnClient
    {
    }
}
