using Refit;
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
        // Each call builds a new HttpClient and handler chain.
        T api = RestService.For<T>(this.CreateHttpClient());
        return api;
    }

    private HttpClient CreateHttpClient()
    {
        HttpMessageHandler httpHandler = new HttpClientHandler()
        {
            AutomaticDecompression = System.Net.DecompressionMethods.GZip
        };

        // prepare authentication
        httpHandler = new AuthenticatedParameterizedHttpClientHandler(this.ResolveAuthorizationHeaderValue, httpHandler);

        HttpClient client = new HttpClient(httpHandler)
        {
            Timeout = this.configuration.Timeout,
            BaseAddress = this.configuration.BaseAddress
        };
        return client;
    }

    /// <summary>
    /// The token service is read on every request, so setting TokenService later also affects APIs
    /// created earlier. While it is null, no token is supplied.
    /// </summary>
    private async Task<string?> ResolveAuthorizationHeaderValue(HttpRequestMessage request)
    {
        if (this.TokenService is null)
        {
            return null;
        }
        return await this.TokenService.GetToken().ConfigureAwait(false);
    }
}
