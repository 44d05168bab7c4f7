/*
 * Holds immutable settings for a remote API, its base address and request timeout, with a default
 * timeout and three preset endpoints.
 */
namespace SpreaderToolbox.Synchronization.Remote;

public sealed class ApiEndpointConfiguration : IApiEndpointConfiguration
{
    public ApiEndpointConfiguration(Uri baseUri, TimeSpan? timeout = null)
    {
        this.BaseAddress = baseUri;
        // A null timeout falls back to 60 seconds.
        this.Timeout = timeout ?? DEFAULT_TIMEOUT;
    }

    public ApiEndpointConfiguration(string baseUri, TimeSpan? timeout = null) : this(new Uri(baseUri), timeout)
    {
    }

    public Uri BaseAddress { get; }

    public TimeSpan Timeout { get; }

    /// <summary>
    /// This must stay above the presets because static initializers run in textual order, and
    /// presets declared first would read a zero timeout.
    /// </summary>
    public static readonly TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromSeconds(60);

    public static readonly IApiEndpointConfiguration PRODUCTION = new ApiEndpointConfiguration("https://selmero-api.example/");

    public static readonly IApiEndpointConfiguration STAGE = new ApiEndpointConfiguration("https://selmero-api-stage.example/");

    public static readonly IApiEndpointConfiguration DEV = new ApiEndpointConfiguration("https://192.168.179.27:8780");
}
