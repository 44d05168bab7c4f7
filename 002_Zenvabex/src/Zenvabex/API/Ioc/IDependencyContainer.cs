using System;

namespace Zenvabex.API.Ioc
{
    /// <summary>
    /// The container Zenvabex registers its services in; the application hands its own in through
    /// an adapter. Singletons are created once, multi instances on every resolve.
    /// </summary>
    public interface IDependencyContainer : IDisposable
    {
        void RegisterFactory<TInterface>(Func<IDependencyContainer, TInterface> factory) where TInterface : class;

        void RegisterMultiInstance(Type interfaceType, Type implementationType);

        void RegisterMultiInstance<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface;

        void RegisterSingleton(Type interfaceType, Type implementationType);

        void RegisterSingleton<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface;

        void RegisterSingleton(Type interfaceType, object implementation);

        void RegisterSingleton<TInterface>(TInterface implementation) where TInterface : class;

        bool IsRegistered<TInterface>() where TInterface : class;

        void RegisterType<TRegType>() where TRegType : class;

        TResolveType Resolve<TResolveType>() where TResolveType : class;

        TResolveType Resolve<TResolveType>(string name) where TResolveType : class;
    }
}
