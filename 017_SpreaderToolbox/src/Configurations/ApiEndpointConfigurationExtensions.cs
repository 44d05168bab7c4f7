/*
 * Replaces the whole path of the configured base address with the endpoint, so path segments
 * already on the base address are dropped.
 */
using System;
using SpreaderToolbox.API.Configurations;

namespace SpreaderToolbox.Configurations
{
    public static class ApiEndpointConfigurationExtensions
    {
        public static string ForEndpoint(this IApiEndpointConfiguration configuration, string endpoint)
        {
            var uri = new UriBuilder(configuration.BaseAddress)
            {
                Path = endpoint
            };
            return uri.Uri.AbsoluteUri;
        }
    }
}
