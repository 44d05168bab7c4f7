using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Refit;
using SpreaderToolbox.API.Authentication;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.API.Definitions;
using SpreaderToolbox.API.Profiling;

namespace SpreaderToolbox.API
{
    /// <summary>
    /// Creates Refit clients on the configured base address and timeout. Requests whose interface
    /// declares the "Authorization: Bearer" header get the token of the token resolver.
    /// </summary>
    internal sealed class ApiFactory : IApiFactory
    {
        private readonly IApiEndpointConfiguration configuration;
        private readonly ITokenResolver tokenResolver;

        // Shared by every client; the clients themselves are never disposed, so their connections
        // are pooled here and closed with the factory.
        private readonly HttpClientHandler handler = new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip };

        public ApiFactory(IApiEndpointConfiguration configuration, IAccessTokenStorage storage)
        {
            this.configuration = configuration;
            this.tokenResolver = new DefaultTokenResolver(storage, Create<ITokenApi>());
        }

        /// <summary>
        /// The timeout and profiling setting are read at each call, so a client created after they
        /// change uses the new values.
        /// </summary>
        public T Create<T>()
        {
            var settings = new RefitSettings(new ProfilingJsonContentSerializer(configuration.EnableProfiling))
            {
                HttpMessageHandlerFactory = () => handler,
                AuthorizationHeaderValueGetter = async (request, cancellationToken) => await tokenResolver.Resolve(cancellationToken).ConfigureAwait(false),
            };
            HttpClient client = RestService.CreateHttpClient(configuration.BaseAddress.ToString(), settings);
            client.Timeout = configuration.Timeout;
            return RestService.For<T>(client, settings);
        }

        public Task<string> ResolveToken() => tokenResolver.Resolve();

        public void Dispose() => handler.Dispose();
    }
}
