using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Extensions.Logging;
using Selviria.IoM.AppFramework.Core.Configuration;
using Selviria.IoM.AppFramework.Core.IoC;

namespace Selviria.IoM.AppFramework.Core.Setup
{
    /// <summary>
    /// One step of the framework setup chain. Every setup made from another one shares its
    /// platform, logging, configuration, dependency container and list of setups; Apply runs the
    /// DoApply of each setup in the list once, in the order they joined it.
    /// </summary>
    public class FrameworkSetup : IDependencyContainer
    {
        private readonly Chain chain;

        internal FrameworkSetup(IPlatform platform, ILoggerFactory log)
        {
            chain = new Chain(platform ?? throw new ArgumentNullException(nameof(platform)), log ?? throw new ArgumentNullException(nameof(log)));
            chain.Join(this);
        }

        /// <summary>
        /// Continues the chain of the given setup. The first setup of each type joins the list
        /// that Apply runs.
        /// </summary>
        public FrameworkSetup(FrameworkSetup setup)
        {
            chain = (setup ?? throw new ArgumentNullException(nameof(setup))).chain;
            chain.Join(this);
        }

        public IConfigurationCollection Configuration => chain.Configuration;

        public IPlatform Platform => chain.Platform;

        public ILoggerFactory Log => chain.Log;

        private IDependencyContainer Container => chain.Container
            ?? throw new InvalidOperationException("No dependency container has been set; call WithDependencyContainer first");

        internal void UseContainer(IDependencyContainer container) => chain.Container = container ?? throw new ArgumentNullException(nameof(container));

        /// <summary>
        /// The setup of type <typeparamref name="TSetup"/> in this chain, created from this one
        /// if the chain has none yet.
        /// </summary>
        public TSetup For<TSetup>() where TSetup : FrameworkSetup
        {
            lock (chain.Setups)
            {
                if (chain.Setups.Find(s => s.GetType() == typeof(TSetup)) is TSetup existing)
                {
                    return existing;
                }
            }

            return (TSetup)Activator.CreateInstance(typeof(TSetup), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { this }, null)!;
        }

        /// <summary>
        /// Runs DoApply of every setup of the chain not applied yet, including setups that join
        /// while this runs.
        /// </summary>
        public void Apply()
        {
            while (chain.Next() is FrameworkSetup setup)
            {
                setup.DoApply();
            }
        }

        /// <summary>
        /// Work that must wait until every registration of the chain has been made.
        /// </summary>
        protected virtual void DoApply()
        {
        }

        public void RegisterSingleton(Type interfaceType, Type implementationType) => Container.RegisterSingleton(interfaceType, implementationType);

        public void RegisterSingleton<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : TInterface => Container.RegisterSingleton<TInterface, TImplementation>();

        public void RegisterSingleton(Type interfaceType, object implementation) => Container.RegisterSingleton(interfaceType, implementation);

        public void RegisterSingleton<TInterface>(TInterface implementation) => Container.RegisterSingleton(implementation);

        public void RegisterMultipleType<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : TInterface => Container.RegisterMultipleType<TInterface, TImplementation>();

        public void RegisterTransient(Type interfaceType, Type implementationType) => Container.RegisterTransient(interfaceType, implementationType);

        public void RegisterTransient<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : TInterface => Container.RegisterTransient<TInterface, TImplementation>();

        public void RegisterFactory(Type interfaceType, Func<IDependencyContainer, object> implementationFactory) => Container.RegisterFactory(interfaceType, implementationFactory);

        public void RegisterFactory<TInterface>(Func<IDependencyContainer, TInterface> factory) => Container.RegisterFactory(factory);

        public bool IsRegistered<TInterface>() where TInterface : class => Container.IsRegistered<TInterface>();

        public TInterface Resolve<TInterface>() => Container.Resolve<TInterface>();

        public object Resolve(Type interfaceType) => Container.Resolve(interfaceType);

        /// <summary>
        /// What all setups of one chain share.
        /// </summary>
        private sealed class Chain
        {
            private int applied;

            public Chain(IPlatform platform, ILoggerFactory log)
            {
                Platform = platform;
                Log = log;
            }

            public IPlatform Platform { get; }

            public ILoggerFactory Log { get; }

            public IConfigurationCollection Configuration { get; } = new ConfigurationCollection();

            public IDependencyContainer? Container { get; set; }

            public List<FrameworkSetup> Setups { get; } = new();

            public void Join(FrameworkSetup setup)
            {
                lock (Setups)
                {
                    if (!Setups.Exists(s => s.GetType() == setup.GetType()))
                    {
                        Setups.Add(setup);
                    }
                }
            }

            public FrameworkSetup? Next()
            {
                lock (Setups)
                {
                    return applied < Setups.Count ? Setups[applied++] : null;
                }
            }
        }
    }
}
