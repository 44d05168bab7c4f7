/*
 * Extends a framework setup with telemetry. It stores the endpoint settings as a configuration
 * section and registers the descriptor repository, a payload source, value lookup, signal sources,
 * the policy factory and enforcer, a buffered persistent signal repository, a signal cache, a CAN
 * filter built from the descriptors, and the endpoint service. SetupTelemetrySupport must run
 * before the setup is applied, because DoApply reads that configuration section. When an endpoint
 * is set, applying the setup gives the endpoint service's named HTTP client an
 * HttpMessageHandlerWithAccessToken built from the authentication service and time source.
 */
using Selviria.IoM.AppFramework.Telemetry.Core.Configuration;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using Selviria.IoM.AppFramework.Telemetry.Core.Persistence;
using Selviria.IoM.AppFramework.Telemetry.Core.Policies;
using Selviria.IoM.AppFramework.Telemetry.Core.Services;
using Selviria.IoM.AppFramework.Telemetry.Core.Sources;
using Selviria.IoM.AppFramework.Telemetry.Core.Threading.Tasks;
using Selviria.IoM.AppFramework.Telemetry.Core.Values;
using Selviria.IoM.AppFramework.CAN.Setup;
using Selviria.IoM.AppFramework.Core.Setup;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Setup
{
    /// <summary>
    /// Allows telemetry framework setup.
    /// </summary>
    public sealed class TelemetryFrameworkSetup : FrameworkSetup
    {
        /// <summary>
        /// Constructs an instance of <see cref="TelemetryFrameworkSetup"/>.
        /// </summary>
        /// <param name="setup">Another instance of <see cref="FrameworkSetup"/> to provide <see cref="FrameworkSetup.Configuration"/> and other necessary abilities.</param>
        public TelemetryFrameworkSetup(FrameworkSetup setup) : base(setup)
        {
        }

        /// <summary>
        /// Adds XTE telemetry signal processing support.
        /// </summary>
        /// <param name="descriptorRepository">Object that contains all XTE signal descriptors.</param>
        /// <param name="telemetryConfiguration">Telemetry endpoint configuration.</param>
        public TelemetryFrameworkSetup SetupTelemetrySupport(IDescriptorRepository descriptorRepository, ITelemetryEndpointConfiguration telemetryConfiguration = null)
        {
            // Uses DirectJ1939AddressedPayloadSource as the payload source when the caller names
            // none.
            return SetupTelemetrySupport<DirectJ1939AddressedPayloadSource>(descriptorRepository, telemetryConfiguration);
        }

        /// <summary>
        /// Adds XTE telemetry signal processing support.
        /// </summary>
        /// <param name="descriptorRepository">Object that contains all XTE signal descriptors.</param>
        /// <param name="telemetryConfiguration">Telemetry endpoint configuration.</param>
        public TelemetryFrameworkSetup SetupTelemetrySupport<TTelemetryPayloadSource>(IDescriptorRepository descriptorRepository, ITelemetryEndpointConfiguration telemetryConfiguration = null) where TTelemetryPayloadSource : ITelemetryPayloadSource
        {
            // A missing configuration falls back to TelemetryEndpointConfiguration.NoCloud.
            telemetryConfiguration ??= TelemetryEndpointConfiguration.NoCloud;
            Configuration.AddSection<ITelemetryConfigurationSection>(new TelemetryConfigurationSection(telemetryConfiguration));
            RegisterSingleton(descriptorRepository);

            RegisterSingleton<ITelemetryPayloadSource, TTelemetryPayloadSource>();

            RegisterSingleton<ILatestValueLookup, LatestValueLookup>();
            RegisterSingleton<ISignalSourceRegistry, SignalSourceRegistry>();
            RegisterSingleton<TelemetrySignalSource, TelemetrySignalSource>();
            RegisterSingleton<ISignalSource, SignalSourceMultiplexer>();
            // The policy factory builds its task factory from this source, so timeout callbacks
            // are queued through it.
            RegisterSingleton<ITaskSchedulerSource>(TaskSchedulerSource.ThreadPool);
            RegisterSingleton<ITelemetryPolicyFactory, DefaultTelemetryPolicyFactory>();
            RegisterSingleton<ITelemetryPolicyEnforcer, TelemetryPolicyEnforcer>();

            // The repository is built by a delegate: the buffer wraps a LiteDb repository that
            // receives the setup's Configuration and Log.
            RegisterFactory<ISignalRepository>(_ => new BufferedSignalRepository(new LiteDbSignalRepository(Configuration, Log)));
            RegisterSingleton<ISignalCache, SignalCache>();

            // The CAN filter is built from the same descriptor repository registered above.
            this.WithCANFilter(new TelemetryFilterConfiguration(descriptorRepository));

            RegisterSingleton<ITelemetryEndpointService, TelemetryEndpointService>();

            return this;
        }

        protected override void DoApply()
        {
            // Base application runs first; the endpoint check then reads the section stored by
            // SetupTelemetrySupport.
            base.DoApply();
            if (Configuration.GetSection<ITelemetryConfigurationSection>().EndpointConfiguration.Endpoint != null)
            {
                // The handler is registered under the same client name the endpoint service uses,
                // with a new HttpClientHandler as the inner handler.
                Resolve<Selviria.IoM.AppFramework.Core.Http.IHttpClientFactory>()
                    .SetHttpMessageHandler(TelemetryEndpointService.HTTP_CLIENT_NAME, new Selviria.IoM.AppFramework.Authentication.HttpMessageHandlerWithAccessToken(
                                                                                    Resolve<Selviria.IoM.AppFramework.Authentication.IAuthenticationService>(),
                                                                                    Resolve<Selviria.IoM.AppFramework.Core.Timers.ITimeSource>(),
                                                                                    new System.Net.Http.HttpClientHandler()));
            }
        }
    }
}
