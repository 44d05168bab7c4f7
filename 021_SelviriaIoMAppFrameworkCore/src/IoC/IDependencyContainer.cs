/*
 * Declares a dependency container that maps interface types to implementations and later resolves
 * them by generic argument or by Type. Implementations can be registered as singletons, given as a
 * type or as a ready instance, as transients, as multiple types, or as factories. Most
 * registrations come in generic and Type-based pairs. The generic forms require the implementation
 * to be assignable to the interface, and all but the instance and factory forms restrict the
 * interface to a class type.
 */
using System;

namespace Selviria.IoM.AppFramework.Core.IoC
{
    public interface IDependencyContainer
    {
        void RegisterSingleton(Type interfaceType, Type implementationType);

        void RegisterSingleton<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : TInterface;

        void RegisterSingleton(Type interfaceType, object implementation);

        void RegisterSingleton<TInterface>(TInterface implementation);

        void RegisterMultipleType<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : TInterface;

        void RegisterTransient(Type interfaceType, Type implementationType);

        void RegisterTransient<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : TInterface;

        /// <summary>
        /// The factory is handed an IDependencyContainer, through which it can resolve what the new
        /// object needs.
        /// </summary>
        void RegisterFactory(Type interfaceType, Func<IDependencyContainer, object> implementationFactory);

        void RegisterFactory<TInterface>(Func<IDependencyContainer, TInterface> factory);

        bool IsRegistered<TInterface>()
            where TInterface : class;

        TInterface Resolve<TInterface>();

        object Resolve(Type interfaceType);
    }
}
