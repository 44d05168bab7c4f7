using System.Net;
using System.Net.Sockets;
using System.Text;
using Refit;
using Selviria.IoM.AppFramework.Authentication.Models;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Authentication;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.API.Definitions;

namespace SpreaderToolbox.API.Tests;

public sealed class ApiFactoryTests : IDisposable
{
    private readonly HttpListener server = new();
    private readonly string baseAddress;
    private readonly MemoryTokenStorage storage = new();
    private Func<HttpListenerContext, Task> handle = _ => Task.CompletedTask;
    private int tokenRequests;

    public ApiFactoryTests()
    {
        // HttpListener needs an explicit port, so a free one is borrowed from a TcpListener on
        // port 0 and released before the prefix is added.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        baseAddress = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
        listener.Stop();
        server.Prefixes.Add(baseAddress);
        server.Start();
        // The serve loop is not awaited; it ends once Dispose closes the listener.
        _ = Serve();
    }

    [Fact]
    public async Task ClientFetchesAnExpiredTokenAnewAndSendsItWithEachRequest()
    {
        // The stored token expired a minute ago, so the client has to fetch a new one before its
        // first request.
        await storage.StoreApiAccessToken(new Token("old", DateTimeOffset.UtcNow.AddMinutes(-1)));
        handle = async context =>
        {
            if (context.Request.Url!.AbsolutePath == "/toolbox/api/users/authenticate")
            {
                Interlocked.Increment(ref tokenRequests);
                await Answer(context, 200, """{"access_token":"t1","refresh_token":"r1","expires_in":3600}""");
                return;
            }
            // Anything but 200 unless both the token and the query parameter arrive, so a readable
            // diary proves both were sent.
            bool authorized = context.Request.Headers["Authorization"] == "Bearer t1" && context.Request.QueryString["diaryId"] == "d1";
            await Answer(context, authorized ? 200 : 401, """{"id":"d1","name":"North field"}""");
        };
        using var factory = Build(TimeSpan.FromSeconds(10));
        var api = factory.Create<ISelmeRoApi>();

        var diary = await api.GetDiary("d1", true);
        await api.GetDiary("d1", false);

        Assert.Equal("North field", diary.name);
        // The second call reuses the fetched token, so the authenticate endpoint is hit only once.
        Assert.Equal(1, tokenRequests);
        Assert.Equal("t1", (await storage.LoadApiAccessToken()).Value);
    }

    [Fact]
    public async Task RefusedTokenRequestGivesNoTokenAndTheRequestStaysUnauthorized()
    {
        // The token request is refused as well, so no token can ever be obtained.
        handle = context => Answer(context, 401, "");
        using var factory = Build(TimeSpan.FromSeconds(10));

        Assert.Null(await factory.ResolveToken());
        var error = await Assert.ThrowsAsync<ApiException>(() => factory.Create<ISelmeRoApi>().GetDiary("d1", false));
        Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
        // A refused token request stores nothing; the storage still returns null.
        Assert.Null(await storage.LoadApiAccessToken());
    }

    [Fact]
    public async Task RequestFailsAfterTheConfiguredTimeout()
    {
        // A valid token means no token request happens; the 3 s delay is well beyond the 300 ms
        // timeout.
        await storage.StoreApiAccessToken(new Token("t1", DateTimeOffset.UtcNow.AddHours(1)));
        handle = async context => { await Task.Delay(3000); await Answer(context, 200, "{}"); };
        using var factory = Build(TimeSpan.FromMilliseconds(300));

        var error = await Assert.ThrowsAsync<ApiRequestException>(() => factory.Create<ISelmeRoApi>().GetDiary("d1", false));
        // The TimeoutException sits two levels down, under the exception the ApiRequestException
        // wraps.
        Assert.IsType<TimeoutException>(error.InnerException?.InnerException);
    }

    public void Dispose() => server.Close();

    private IApiFactory Build(TimeSpan timeout) =>
        new ApiFactoryBuilder(new ApiEndpointConfiguration(baseAddress, timeout)).WithAccessTokenStorage(storage).Build();

    private async Task Serve()
    {
        while (server.IsListening)
        {
            HttpListenerContext context;
            // GetContextAsync throws once Dispose has closed the listener, which ends the loop.
            try { context = await server.GetContextAsync(); } catch (Exception) { return; }
            // Handlers are not awaited, so a slow answer, as in the timeout test, does not hold up
            // later requests.
            _ = handle(context);
        }
    }

    private static async Task Answer(HttpListenerContext context, int status, string json)
    {
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        var body = Encoding.UTF8.GetBytes(json);
        await context.Response.OutputStream.WriteAsync(body);
        // Closing the response completes it; until then the client keeps waiting.
        context.Response.Close();
    }

    private sealed class MemoryTokenStorage : IAccessTokenStorage
    {
        private Token? token;
        public Task StoreApiAccessToken(Token token) { this.token = token; return Task.CompletedTask; }
        /// <summary>
        /// Returns null while nothing has been stored, which the refused-token test relies on.
        /// </summary>
        public Task<Token> LoadApiAccessToken() => Task.FromResult(token!);
    }
}
