/*
 * An empty type, returned by Connect and carried by Connected events.
 */
namespace Hydra.Sdk.Vpn.Service
{
    public class ConnectionInfo
    {
    }
}
