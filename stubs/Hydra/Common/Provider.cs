// Stands in for the Hydra SDK's providers (Hydra.Sdk.Common.Provider): the host registers its implementations.
namespace Hydra.Sdk.Common.Provider
{
    public interface IExitEventNameProvider
    {
        string ExitEventName { get; }
    }

    public interface IBackendConfigurationProvider
    {
        string CarrierId { get; }
    }
}
