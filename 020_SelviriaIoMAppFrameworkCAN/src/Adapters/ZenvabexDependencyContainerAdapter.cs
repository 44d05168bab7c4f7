/*
 * Presents the framework's `IDependencyContainer` through Zenvabex's container interface so the
 * CAN library can register and resolve its services there. Each member forwards to the wrapped
 * container. Zenvabex "multi-instance" registrations become transient registrations.
 */
using Selviria.IoM.AppFramework.Core.IoC;
using System;

namespace Selviria.IoM.AppFramework.CAN.Adapters
{
  internal sealed class ZenvabexDependencyContainerAdapter : Zenvabex.API.Ioc.IDependencyContainer, IDisposable
  {
    private readonly IDependencyContainer dependencyContainer;

    public ZenvabexDependencyContainerAdapter(IDependencyContainer dependencyContainer)
    {
      this.dependencyContainer = dependencyContainer ?? throw new ArgumentNullException(nameof(dependencyContainer));
    }

    public void RegisterFactory<TInterface>(Func<Zenvabex.API.Ioc.IDependencyContainer, TInterface> factory)
      where TInterface : class
    {
      // The framework calls this lambda with its own container `c`, which is wrapped in a new
      // adapter on each call so the Zenvabex factory always receives the Zenvabex interface it
      // expects.
      this.dependencyContainer.RegisterFactory(typeof(TInterface), c => factory(new ZenvabexDependencyContainerAdapter(c)));
    }

    public void RegisterMultiInstance(Type interfaceType, Type implementationType) => this.dependencyContainer.RegisterTransient(interfaceType, implementationType);

    public void RegisterMultiInstance<TInterface, TImplementation>()
      where TInterface : class
      where TImplementation : class, TInterface
    {
      this.dependencyContainer.RegisterTransient<TInterface, TImplementation>();
    }

    public void RegisterSingleton(Type interfaceType, Type implementationType) => this.dependencyContainer.RegisterSingleton(interfaceType, implementationType);

    public void RegisterSingleton<TInterface, TImplementation>()
      where TInterface : class
      where TImplementation : class, TInterface
    {
      this.dependencyContainer.RegisterSingleton<TInterface, TImplementation>();
    }

    public void RegisterSingleton(Type interfaceType, object implementation) => this.dependencyContainer.RegisterSingleton(interfaceType, implementation);

    public void RegisterSingleton<TInterface>(TInterface implementation)
      where TInterface : class
    {
      this.dependencyContainer.RegisterSingleton(implementation);
    }

    public bool IsRegistered<TInterface>()
      where TInterface : class
    {
      return this.dependencyContainer.IsRegistered<TInterface>();
    }

    public void RegisterType<TRegType>()
      where TRegType : class
    {
      // Registers the type as its own implementation, with a new instance on each resolve, through
      // the transient mapping of `RegisterMultiInstance`.
      this.RegisterMultiInstance<TRegType, TRegType>();
    }

    public TResolveType Resolve<TResolveType>()
      where TResolveType : class
    {
      return this.dependencyContainer.Resolve<TResolveType>();
    }

    /// <summary>
    /// The `name` argument is not used, so this resolves by type alone, exactly like the
    /// parameterless overload.
    /// </summary>
    public TResolveType Resolve<TResolveType>(string? name)
      where TResolveType : class
    {
      return this.dependencyContainer.Resolve<TResolveType>();
    }

    /// <summary>
    /// Empty, so disposing the adapter leaves the wrapped framework container and its registrations
    /// untouched.
    /// </summary>
    public void Dispose()
    {
    }
  }
}
