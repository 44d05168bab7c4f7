/*
 * Provides ready-made endpoint settings: three host-based presets built through WithHost, and a
 * NoCloud preset whose Endpoint is null, each created once as a static instance.
 */
using System;

namespace Selviria.IoM.AppFramework.Telemetry.Core.Configuration
{
    public sealed class TelemetryEndpointConfiguration : ITelemetryEndpointConfiguration
    {
        public static ITelemetryEndpointConfiguration WithHost(string host)
        {
            // Puts the host into an https URI whose path is /telemetry; a host the Uri constructor
            // cannot parse throws UriFormatException.
            return new TelemetryEndpointConfiguration(new Uri($"https://{host}/telemetry"));
        }

        public static ITelemetryEndpointConfiguration Development { get; }
            = WithHost("telemetry-dev.example");

        public static ITelemetryEndpointConfiguration Staging { get; }
            = WithHost("telemetry-stage.example");

        public static ITelemetryEndpointConfiguration Production { get; }
            = WithHost("telemetry.example");

        public static ITelemetryEndpointConfiguration NoCloud { get; }
            = new TelemetryEndpointConfiguration(null);

        private TelemetryEndpointConfiguration(Uri url= null)
        {
            Endpoint = url;
        }

        public Uri Endpoint { get; }
    }
}
