/*
 * Registers the licensing feature on a framework setup. The extension method wraps the existing
 * setup in a LicensingFrameworkSetup and calls SetupLicensingSupport. That method adds a
 * configuration section built from the endpoint configuration, registers the endpoint
 * configuration itself, and adds singletons for the JSON API client, gateway connection, source
 * factory and licensing service. It also adds the discovery resolver as one of possibly several
 * implementations.
 */
using System.Diagnostics.CodeAnalysis;
using Selviria.IoM.AppFramework.Core.ServiceDiscovery;
using Selviria.IoM.AppFramework.Core.Setup;
using Selviria.IoM.AppFramework.Licensing;
using Selviria.IoM.AppFramework.Licensing.Configuration;
using Selviria.IoM.AppFramework.Licensing.Server;
using Selviria.IoM.AppFramework.Licensing.Server.JsonApi;
using Selviria.IoM.AppFramework.Licensing.ServiceDiscovery;
using Selviria.IoM.AppFramework.Licensing.Sources;

namespace Selviria.IoM.AppFramework.Licensing.Setup
{
    [ExcludeFromCodeCoverage]
    public static class FrameworkSetupExtensions
    {
        public static LicensingFrameworkSetup WithLicensingServices(
            this FrameworkSetup setup,
            ILicensingEndpointConfiguration licensingEndpointConfiguration
        ) {
            // The null check runs before any construction, so a null setup fails here rather than
            // inside the base constructor.
            if (setup == null)
                throw new System.ArgumentNullException(nameof(setup));

            return new LicensingFrameworkSetup(setup)
                .SetupLicensingSupport(licensingEndpointConfiguration);
        }
    }

    [ExcludeFromCodeCoverage]
    public sealed class LicensingFrameworkSetup : FrameworkSetup
    {
        public LicensingFrameworkSetup(FrameworkSetup setup) : base(setup) { }

        public LicensingFrameworkSetup SetupLicensingSupport(
            ILicensingEndpointConfiguration licensingEndpointConfiguration
        ) {
            // LicenseSourceFactory later reads this section from the configuration collection, so
            // it must be added before the factory is resolved.
            var licensingConfiguration = new LicensingConfigurationSection(licensingEndpointConfiguration);

            this.Configuration.AddSection<ILicensingConfigurationSection>(licensingConfiguration);

            // Endpoints
            this.RegisterSingleton(licensingEndpointConfiguration);

            // Server communication
            this.RegisterSingleton<IJsonApiClient, JsonApiClientWithAccessToken>();
            this.RegisterSingleton<IGatewayConnection, GatewayConnection>();

            // License Source
            this.RegisterSingleton<ILicenseSourceFactory, LicenseSourceFactory>();

            // Service
            this.RegisterSingleton<ILicensingService, LicensingService>();

            // service discovery
            this.RegisterMultipleType<IServiceDiscoveryServiceResolver, LicensesManagementServiceResolver>();

            // Returns the same instance so further setup calls can be chained.
            return this;
        }
    }
}
