/*
 * Category and code; Disconnect sends one with default values.
 */
namespace Hydra.Sdk.Vpn.Service.ErrorHandling
{
    public class VpnError
    {
        public VpnErrorCategory Category { get; set; }

        public int Code { get; set; }
    }
}
