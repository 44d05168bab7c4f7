using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Logging.Abstractions;
using Selviria.IoM.AppFramework.Authentication.Configuration;
using Selviria.IoM.AppFramework.Authentication.Models;
using Selviria.IoM.AppFramework.Authentication.OAuth2.Pkce;
using Selviria.IoM.AppFramework.Authentication.Setup;
using Selviria.IoM.AppFramework.Authentication.Storage;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Http;
using Selviria.IoM.AppFramework.Core.Setup;
using Selviria.IoM.AppFramework.Core.Tests;
using Selviria.IoM.AppFramework.Core.Timers;
using Xamarin.Essentials.Interfaces;

namespace Selviria.IoM.AppFramework.Authentication.Tests;

public sealed class AuthenticationTests : IDisposable
{
    /// <summary>
    /// GetAsync returns null for a missing key, as an empty secure storage would.
    /// </summary>
    private sealed class MemorySecureStorage : ISecureStorage
    {
        public Dictionary<string, string> Values { get; } = new();
        public Task<string> GetAsync(string key) => Task.FromResult(Values.TryGetValue(key, out var v) ? v : null!);
        public Task SetAsync(string key, string value) { Values[key] = value; return Task.CompletedTask; }
        public bool Remove(string key) => Values.Remove(key);
    }

    /// <summary>
    /// These must match the server constants, or the token endpoint answers invalid_client.
    /// </summary>
    private sealed class Client : IClientConfiguration
    {
        public string ClientId => SignInServer.ClientId;
        public string ClientSecret => SignInServer.ClientSecret;
        public string Redirect => SignInServer.Redirect;
    }

    private readonly SignInServer server = new();
    private readonly MemorySecureStorage storage = new();
    private readonly FrameworkSetup setup;

    public AuthenticationTests()
    {
        var endpoints = new AuthenticationEndpointConfiguration(
            new Uri(server.BaseUri, "authorize"), new Uri(server.BaseUri, "token"), new Uri(server.BaseUri, "profile"),
            new Uri("https://account.test/register"), new Uri("https://account.test/recover"), new Uri("https://account.test/user"));
        setup = Framework.Setup(new TestPlatform(), NullLoggerFactory.Instance)
            .WithDependencyContainer(new TestContainer(), Framework.Options.UseExternalContainer)
            .WithAuthentication(new AuthenticationConfiguration(endpoints, new Client()))
            .WithServiceDiscovery();
        // The authentication service must store into this in-memory storage so the test can
        // inspect it. It is registered before Apply.
        setup.RegisterSingleton<ISecureStorage>(storage);
        setup.Apply();
    }

    /// <summary>
    /// Closing the listener ends the server's Serve loop.
    /// </summary>
    public void Dispose() => server.Dispose();

    private IAuthenticationService Service => setup.Resolve<IAuthenticationService>();

    [Fact]
    public async Task PasswordLoginStoresTokensAndUser()
    {
        var session = await Service.LoginAsync("farmer", "secret");

        Assert.Equal(("access-1", "refresh-1", "farmer@farm.test"), (session.AccessToken.Value, session.RefreshToken.Value, session.User.Email.Address));
        Assert.Equal(new[] { "access_token", "refresh_token", "user" }, storage.Values.Keys.OrderBy(k => k));
        var stored = await Service.GetCurrentSessionAsync();
        Assert.Equal(("access-1", "Fiona"), (stored!.AccessToken.Value, stored.User.GivenName));
    }

    [Fact]
    public async Task WrongPasswordFailsAndStoresNothing()
    {
        // The server answers 400 invalid_grant, and no token or user may be saved.
        await Assert.ThrowsAsync<Exceptions.AuthenticationFailedException>(() => Service.LoginAsync("farmer", "wrong"));

        Assert.Empty(storage.Values);
        Assert.Null(await Service.GetCurrentSessionAsync());
    }

    [Fact]
    public async Task ExpiredAccessTokenIsRefreshed()
    {
        await Service.LoginAsync("farmer", "secret");
        // The stored access token is replaced with an expired one, so the next read must use the
        // refresh grant. The server then issues access-2.
        await setup.Resolve<IAuthenticationStorages>().AccessToken.SaveAsync(new Token("access-1", DateTimeOffset.Now.AddMinutes(-1)));

        var token = await Service.GetAccessTokenAsync();

        Assert.Equal("access-2", token!.Value);
        Assert.True(token.Valid);
        Assert.Equal("refresh_token", server.Grants.Last());
    }

    [Fact]
    public async Task UnauthorizedRequestIsRetriedOnceWithAFreshToken()
    {
        await Service.LoginAsync("farmer", "secret");
        var clients = setup.Resolve<IHttpClientFactory>();
        // The resource rejects the first token ever issued, so the first call gets 401. The
        // handler must refresh once and retry, which leaves exactly the grants password and
        // refresh_token.
        clients.SetHttpMessageHandler("api", new HttpMessageHandlerWithAccessToken(Service, setup.Resolve<ITimeSource>(), new HttpClientHandler()));

        var response = await clients.CreateClient("api").GetAsync(new Uri(server.BaseUri, "resource"));

        Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
        Assert.Equal(new[] { "password", "refresh_token" }, server.Grants);
    }

    [Fact]
    public async Task BrowserLoginExchangesTheReturnedCode()
    {
#pragma warning disable CS0618 // the browser flow is kept for the app's login button
        // The authorize endpoint redirects with code-1, and the client must exchange that code
        // using the authorization_code grant.
        var session = await Service.LoginAsync();
#pragma warning restore CS0618

        Assert.Equal("access-1", session!.AccessToken.Value);
        Assert.Equal("authorization_code", server.Grants.Single());
    }

    [Fact]
    public void ChallengeIsTheHashOfTheVerifier()
    {
        var pair = new Sha256ProofKeyCode().CreateNewChallenge();

        // For S256 the challenge is the SHA-256 of the ASCII verifier in base64url without
        // padding.
        var expected = Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes(pair.Verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        Assert.Equal((120, "S256", expected), (pair.Verifier.Length, pair.Method, pair.Challenge));
        // Each call must produce a new random verifier.
        Assert.NotEqual(pair.Verifier, new Sha256ProofKeyCode().CreateNewChallenge().Verifier);
    }
}
