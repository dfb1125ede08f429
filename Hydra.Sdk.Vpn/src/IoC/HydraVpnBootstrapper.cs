/*
 * Registers the VPN client under both its interfaces, and the executables installer, configuration
 * builder and management server as singletons, which VpnClient's constructor resolves. It must run
 * before any VpnClient is resolved.
 */
using Hydra.Sdk.Common.IoC;
using Hydra.Sdk.Vpn.Config;
using Hydra.Sdk.Vpn.HydraExecutable;
using Hydra.Sdk.Vpn.Server;
using Hydra.Sdk.Vpn.Service;

namespace Hydra.Sdk.Vpn.IoC
{
    public class HydraVpnBootstrapper : HydraBootstrapper
    {
        public void Bootstrap(string exitEventName = null)
        {
            HydraIoc.Container.RegisterType<IVpnClient, VpnClient>();
            HydraIoc.Container.RegisterType<IHydraVpnClient, VpnClient>();
            HydraIoc.Container.RegisterSingleton(() => new HydraExecutablesInstaller());
            HydraIoc.Container.RegisterSingleton(() => new HydraConfig());
            HydraIoc.Container.RegisterSingleton(() => new HydraServer());
        }
    }
}
