// Stands in for the Hydra SDK's IoC container (Hydra.Sdk.Common.IoC): the members Hydra.Sdk.Vpn calls.
// Resolve also builds a concrete type nobody registered, as HydraConfig and the installer resolve ResourceExtracter.
using System;
using System.Collections.Generic;

namespace Hydra.Sdk.Common.IoC
{
    public static class HydraIoc
    {
        public static Container Container { get; } = new Container();
    }

    public class Container
    {
        private readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>();

        public void RegisterType<TFrom, TTo>() where TTo : TFrom
        {
            lock (factories) factories[typeof(TFrom)] = () => Activator.CreateInstance(typeof(TTo));
        }

        public void RegisterSingleton<T>(Func<T> factory)
        {
            var instance = new Lazy<T>(factory);
            lock (factories) factories[typeof(T)] = () => instance.Value;
        }

        public T Resolve<T>()
        {
            Func<object> factory;
            lock (factories) factories.TryGetValue(typeof(T), out factory);
            return (T)(factory != null ? factory() : Activator.CreateInstance(typeof(T)));
        }
    }

    public class HydraBootstrapper
    {
    }
}
