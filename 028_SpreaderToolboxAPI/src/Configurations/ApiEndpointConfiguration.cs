/*
 * Holds an API base address, a request timeout and a profiling flag, with preset instances for
 * production, staging and development. The string constructor parses the address into a Uri and
 * delegates to the Uri constructor. A missing timeout falls back to sixty seconds.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SpreaderToolbox.API.Configurations
{
    public sealed class ApiEndpointConfiguration : IApiEndpointConfiguration
    {
        public static readonly TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromSeconds(60);

        [ExcludeFromCodeCoverage]
        public static IApiEndpointConfiguration Production { get; } = new ApiEndpointConfiguration("https://selmero-api.example/");

        [ExcludeFromCodeCoverage]
        public static IApiEndpointConfiguration Staging { get; } = new ApiEndpointConfiguration("https://selmero-api-stage.example/");

        [ExcludeFromCodeCoverage]
        public static IApiEndpointConfiguration Development { get; } = new ApiEndpointConfiguration("https://192.168.179.27:8780");

        public ApiEndpointConfiguration(Uri baseUri, TimeSpan? timeout = null, bool enableProfiling = false)
        {
            this.BaseAddress = baseUri;
            // A null or omitted timeout gives DEFAULT_TIMEOUT, while an explicit TimeSpan.Zero is
            // kept as given.
            this.Timeout = timeout ?? DEFAULT_TIMEOUT;
            this.EnableProfiling = enableProfiling;
        }

        /// <summary>
        /// new Uri throws on a malformed or relative string, so a bad preset address fails as soon
        /// as the type is first used.
        /// </summary>
        public ApiEndpointConfiguration(string baseUri, TimeSpan? timeout = null, bool enableProfiling = false)
            : this(new Uri(baseUri), timeout, enableProfiling)
        {

        }

        public Uri BaseAddress { get; }

        public TimeSpan Timeout { get; set; }

        public bool EnableProfiling { get; set; }
    }
}
