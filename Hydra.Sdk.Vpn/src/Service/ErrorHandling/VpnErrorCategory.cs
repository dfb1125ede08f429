/*
 * Error kinds a VPN failure can report: none or generic.
 */
namespace Hydra.Sdk.Vpn.Service.ErrorHandling
{
    public enum VpnErrorCategory
    {
        None,
        Generic
    }
}
