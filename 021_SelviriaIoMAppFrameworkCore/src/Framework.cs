using System;
using Microsoft.Extensions.Logging;
using Selviria.IoM.AppFramework.Core.ErrorHandling;
using Selviria.IoM.AppFramework.Core.Hooking;
using Selviria.IoM.AppFramework.Core.Http;
using Selviria.IoM.AppFramework.Core.IoC;
using Selviria.IoM.AppFramework.Core.Json;
using Selviria.IoM.AppFramework.Core.ServiceDiscovery;
using Selviria.IoM.AppFramework.Core.Setup;
using Selviria.IoM.AppFramework.Core.Storage;
using Selviria.IoM.AppFramework.Core.Supervision;
using Selviria.IoM.AppFramework.Core.Threading;
using Selviria.IoM.AppFramework.Core.Timers;

namespace Selviria.IoM.AppFramework.Core
{
    /// <summary>
    /// The start of the setup chain:
    /// <c>Framework.Setup(platform, loggerFactory).WithDependencyContainer(container, Framework.Options.UseExternalContainer)…Apply()</c>.
    /// </summary>
    public static class Framework
    {
        [Flags]
        public enum Options
        {
            None = 0,

            /// <summary>
            /// Register into a container that the caller owns and builds.
            /// </summary>
            UseExternalContainer = 1,
        }

        public static FrameworkSetup Setup(IPlatform platform, ILoggerFactory loggerFactory)
        {
            var setup = new FrameworkSetup(platform, loggerFactory);
            setup.Configuration.AddSection<ISupervisorConfigurationSection>(new SupervisorConfigurationSection());
            return setup;
        }
    }

    public static class FrameworkExtensions
    {
        /// <summary>
        /// Sets the container every later step registers into, and registers the framework's own
        /// services in it.
        /// </summary>
        /// <exception cref="ArgumentException">The options lack <see cref="Framework.Options.UseExternalContainer"/>; the framework brings no container of its own.</exception>
        public static FrameworkSetup WithDependencyContainer(this FrameworkSetup setup, IDependencyContainer container, Framework.Options options)
        {
            if (setup == null)
                throw new ArgumentNullException(nameof(setup));
            if (!options.HasFlag(Framework.Options.UseExternalContainer))
                throw new ArgumentException("The framework has no container of its own: pass Framework.Options.UseExternalContainer with a container", nameof(options));

            setup.UseContainer(container);

            setup.RegisterSingleton(setup.Platform);
            setup.RegisterSingleton<IMainAndPoolSchedulerPair>(setup.Platform);
            setup.RegisterSingleton<IHookRegistry>(setup.Platform.Hooks);
            setup.RegisterSingleton(setup.Log);
            setup.RegisterSingleton(setup.Configuration);
            setup.RegisterSingleton<ITimeSource, DateTimeOffsetTimeSource>();
            setup.RegisterSingleton<ITimerFactory, TimerFactory>();
            setup.RegisterSingleton<IJsonFactory, JsonFactory>();
            setup.RegisterSingleton<IHttpClientFactory, HttpClientFactory>();
            setup.RegisterSingleton<IErrorProviderService, ErrorProviderService>();
            setup.RegisterSingleton<IStorageAccess, PreferencesStorageAccess>();

            return setup;
        }

        /// <summary>
        /// Lets the app look up service URLs through the resolvers the other steps register.
        /// </summary>
        public static FrameworkSetup WithServiceDiscovery(this FrameworkSetup setup)
        {
            if (setup == null)
                throw new ArgumentNullException(nameof(setup));

            setup.RegisterSingleton<IServiceDiscoveryService, ServiceDiscoveryService>();
            return setup;
        }
    }
}
