/*
 * Builds Refit clients for API interfaces against one configured endpoint, each with its own
 * HttpClient, GZip decompression and the endpoint's timeout. Every request asks the optional token
 * service for an authorization value at send time, so setting TokenService later also affects
 * clients already created.
 */
using Refit;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.API.Profiling;
using SpreaderToolbox.Synchronization.Authentication;

namespace SpreaderToolbox.Synchronization.Remote;

public sealed class RefitApiFactory : IApiFactory
{
    private readonly IApiEndpointConfiguration configuration;

    public RefitApiFactory(IApiEndpointConfiguration configuration)
    {
        this.configuration = configuration;
    }

    public ITokenService? TokenService { get; set; }

    public T Create<T>()
    {
        // Each call builds a new HttpClient and handler, and none are shared between the created
        // APIs.
        T api = RestService.For<T>(this.CreateHttpClient(), new RefitSettings(new ProfilingJsonContentSerializer()));
        return api;
    }

    private HttpClient CreateHttpClient()
    {
        HttpMessageHandler httpHandler = new HttpClientHandler()
        {
            AutomaticDecompression = System.Net.DecompressionMethods.GZip
        };

        // prepare authentication
        HttpClient client = RestService.CreateHttpClient(this.configuration.BaseAddress.ToString(), new RefitSettings
        {
            HttpMessageHandlerFactory = () => httpHandler,
            AuthorizationHeaderValueGetter = async (request, _) => await this.ResolveAuthorizationHeaderValue(request).ConfigureAwait(false)
        });
        client.Timeout = this.configuration.Timeout;
        return client;
    }

    private async Task<string?> ResolveAuthorizationHeaderValue(HttpRequestMessage request)
    {
        if (this.TokenService is null)
        {
            // Without a token service the getter yields null.
            return null;
        }
        return await this.TokenService.GetToken().ConfigureAwait(false);
    }

    /// <summary>
    /// The token the requests are sent with; null while no token service is set.
    /// </summary>
    public Task<string> ResolveToken() => this.TokenService?.GetToken() ?? Task.FromResult<string>(null!);

    /// <summary>
    /// Holds no resources of its own, and the created clients are not tracked here.
    /// </summary>
    public void Dispose()
    {
    }
}
