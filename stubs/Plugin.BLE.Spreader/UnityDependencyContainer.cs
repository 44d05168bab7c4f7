// Part of the simulated spreader (stands in for its machine controller): the framework's container over the served Unity container.
using System;
using Selviria.IoM.AppFramework.Core.IoC;
using Unity;

namespace Plugin.BLE.Spreader
{
    internal sealed class UnityDependencyContainer : IDependencyContainer
    {
        private readonly IUnityContainer container = new UnityContainer();

        public void RegisterSingleton(Type interfaceType, Type implementationType) => container.RegisterSingleton(interfaceType, implementationType);

        public void RegisterSingleton<TInterface, TImplementation>() where TInterface : class where TImplementation : TInterface => container.RegisterSingleton<TInterface, TImplementation>();

        public void RegisterSingleton(Type interfaceType, object implementation) => container.RegisterInstance(interfaceType, implementation);

        public void RegisterSingleton<TInterface>(TInterface implementation) => container.RegisterInstance(typeof(TInterface), implementation);

        /// <summary>Each implementation under its own name; resolving IEnumerable of the interface yields all of them.</summary>
        public void RegisterMultipleType<TInterface, TImplementation>() where TInterface : class where TImplementation : TInterface => container.RegisterType<TInterface, TImplementation>(typeof(TImplementation).FullName);

        public void RegisterTransient(Type interfaceType, Type implementationType) => container.RegisterType(interfaceType, implementationType);

        public void RegisterTransient<TInterface, TImplementation>() where TInterface : class where TImplementation : TInterface => container.RegisterType<TInterface, TImplementation>();

        public void RegisterFactory(Type interfaceType, Func<IDependencyContainer, object> implementationFactory) => container.RegisterFactory(interfaceType, _ => implementationFactory(this));

        public void RegisterFactory<TInterface>(Func<IDependencyContainer, TInterface> factory) => RegisterFactory(typeof(TInterface), c => factory(c));

        public bool IsRegistered<TInterface>() where TInterface : class => container.IsRegistered(typeof(TInterface));

        public TInterface Resolve<TInterface>() => container.Resolve<TInterface>();

        public object Resolve(Type interfaceType) => container.Resolve(interfaceType);
    }
}
