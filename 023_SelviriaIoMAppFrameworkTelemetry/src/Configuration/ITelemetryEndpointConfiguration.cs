using System;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Configuration
{
    /// <summary>
    /// Endpoint may be null when no cloud endpoint is configured.
    /// </summary>
    public interface ITelemetryEndpointConfiguration
    {
        /// <summary>
        /// Provides the endpoint to send telemetry data to
        /// </summary>
        Uri Endpoint { get; }
    }
}
