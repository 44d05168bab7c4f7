namespace SpreaderToolbox.Core.DependencyContainer
{
    using System;
    using Prism.Ioc;
    using Selviria.IoM.AppFramework.Core.IoC;

    /// <summary>
    /// The framework's dependency container over Prism's registry and container, so that the app,
    /// the framework and every setup register into and resolve from one container.
    /// </summary>
    public class PrismIocContainerRegistryDependencyContainer : IDependencyContainer
    {
        public PrismIocContainerRegistryDependencyContainer(IContainerRegistry registry, IContainerProvider provider)
        {
            // Both are required: registrations go to the registry, resolution to the provider.
            Registry = registry ?? throw new ArgumentNullException(nameof(registry));
            Provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public IContainerRegistry Registry { get; }

        public IContainerProvider Provider { get; }

        /// <summary>
        /// One instance per container, created on first resolve.
        /// </summary>
        public void RegisterSingleton(Type interfaceType, Type implementationType) => Registry.RegisterSingleton(interfaceType, implementationType);

        public void RegisterSingleton<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : TInterface => Registry.RegisterSingleton(typeof(TInterface), typeof(TImplementation));

        /// <summary>
        /// The given object is handed out as is; the container never creates it.
        /// </summary>
        public void RegisterSingleton(Type interfaceType, object implementation) => Registry.RegisterInstance(interfaceType, implementation);

        public void RegisterSingleton<TInterface>(TInterface implementation) => Registry.RegisterInstance(typeof(TInterface), implementation);

        /// <summary>
        /// Each implementation is registered under its own name; resolving IEnumerable of the
        /// interface yields all of them.
        /// </summary>
        public void RegisterMultipleType<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : TInterface => Registry.Register(typeof(TInterface), typeof(TImplementation), typeof(TImplementation).FullName);

        /// <summary>
        /// A new instance on every resolve.
        /// </summary>
        public void RegisterTransient(Type interfaceType, Type implementationType) => Registry.Register(interfaceType, implementationType);

        public void RegisterTransient<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : TInterface => Registry.Register(typeof(TInterface), typeof(TImplementation));

        /// <summary>
        /// The factory gets this wrapper rather than Prism's provider, and runs on every resolve.
        /// </summary>
        public void RegisterFactory(Type interfaceType, Func<IDependencyContainer, object> implementationFactory) => Registry.Register(interfaceType, _ => implementationFactory(this));

        /// <summary>
        /// A factory returning null passes null on unchecked.
        /// </summary>
        public void RegisterFactory<TInterface>(Func<IDependencyContainer, TInterface> factory) => RegisterFactory(typeof(TInterface), c => factory(c)!);

        public bool IsRegistered<TInterface>() where TInterface : class => Registry.IsRegistered(typeof(TInterface));

        /// <summary>
        /// Prism throws for a type it cannot resolve; the cast throws if the result is not a
        /// TInterface.
        /// </summary>
        public TInterface Resolve<TInterface>() => (TInterface)Provider.Resolve(typeof(TInterface));

        public object Resolve(Type interfaceType) => Provider.Resolve(interfaceType);
    }
}
