/*
 * Entry points that turn a FrameworkSetup into a TelemetryFrameworkSetup. Each overload rejects a
 * null setup, wraps it, and passes the descriptor repository and the optional endpoint
 * configuration to SetupTelemetrySupport. It returns that call's result, so setup calls can be
 * chained. The generic overload differs only in forwarding the payload source type as a type
 * argument.
 */
using Selviria.IoM.AppFramework.Core.Setup;
using Selviria.IoM.AppFramework.Telemetry.Core.Configuration;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;
using System;
using Selviria.IoM.AppFramework.Telemetry.Core;
using Selviria.IoM.AppFramework.Telemetry.Core.Sources;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Setup
{
    public static class FrameworkSetupExtensions
    {
        public static TelemetryFrameworkSetup WithTelemetry(this FrameworkSetup setup, IDescriptorRepository descriptorRepository, ITelemetryEndpointConfiguration telemetryConfiguration = null)
        {
            // The check runs before the wrapper is built, so a null setup fails here with an
            // ArgumentNullException naming setup.
            if (setup == null)
                throw new ArgumentNullException(nameof(setup));
            var telemetrySetup = new TelemetryFrameworkSetup(setup);

            return telemetrySetup.SetupTelemetrySupport(descriptorRepository, telemetryConfiguration);
        }

        /// <summary>
        /// Here TTelemetryPayloadSource is only forwarded, and the constraint keeps it an
        /// ITelemetryPayloadSource.
        /// </summary>
        public static TelemetryFrameworkSetup WithTelemetry<TTelemetryPayloadSource>(this FrameworkSetup setup, IDescriptorRepository descriptorRepository, ITelemetryEndpointConfiguration telemetryConfiguration = null)
            where TTelemetryPayloadSource : ITelemetryPayloadSource
        {
            if (setup == null)
                throw new ArgumentNullException(nameof(setup));
            var telemetrySetup = new TelemetryFrameworkSetup(setup);

            return telemetrySetup.SetupTelemetrySupport<TTelemetryPayloadSource>(descriptorRepository, telemetryConfiguration);
        }
    }
}
