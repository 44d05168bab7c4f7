using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;

namespace Selviria.IoM.AppFramework.Authentication.Tests;

/// <summary>
/// A sign-in server on loopback answering as an OAuth2 server would: token endpoint (password,
/// refresh and code grants), authorize redirect, profile, and one protected resource that accepts
/// only the newest access token.
/// </summary>
internal sealed class SignInServer : IDisposable
{
    public const string ClientId = "toolbox-test";
    public const string ClientSecret = "client-secret";
    public const string Redirect = "test.app://redirect";

    private readonly HttpListener listener = new();
    private int issued;

    public SignInServer()
    {
        // Binding to port 0 lets the OS pick a free port. The probe is stopped so HttpListener can
        // take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BaseUri = new Uri($"http://127.0.0.1:{port}/");
        listener.Prefixes.Add(BaseUri.AbsoluteUri);
        listener.Start();
        // Requests are served in the background until Dispose closes the listener.
        _ = Task.Run(Serve);
    }

    public Uri BaseUri { get; }

    public string? LatestAccessToken { get; private set; }

    public string? LastCodeChallenge { get; private set; }

    public List<string> Grants { get; } = new();

    public void Dispose() => listener.Close();

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // GetContextAsync throws once the listener is closed, and that ends the loop.
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            var (status, body, location) = Answer(context.Request);
            context.Response.StatusCode = status;
            if (location != null) context.Response.RedirectLocation = location;
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    private (int, string, string?) Answer(HttpListenerRequest request)
    {
        switch (request.Url!.AbsolutePath)
        {
            case "/authorize":
                // The challenge is kept so tests can check it. The redirect always carries code-1.
                LastCodeChallenge = request.QueryString["code_challenge"];
                return (302, "", $"{Redirect}?code=code-1");
            case "/token":
                using (var reader = new StreamReader(request.InputStream))
                    return Token(HttpUtility.ParseQueryString(reader.ReadToEnd()));
            case "/profile":
                // Only the most recently issued access token is accepted, so older tokens get 401.
                return request.QueryString["access_token"] == LatestAccessToken
                    ? (200, """{"id":"farmer","attributes":{"email":"farmer@farm.test","username":"farmer","firstname":"Fiona","lastname":"Field","customer_nr":"4711","country_code":"DE"}}""", null)
                    : (401, """{"error":"invalid_token"}""", null);
            case "/resource":
                // issued > 1 rejects access-1 even when it is current. A client therefore has to
                // refresh once before this resource answers 200.
                return request.Headers["Authorization"] == $"Bearer {LatestAccessToken}" && issued > 1 ? (200, "{}", null) : (401, "{}", null);
            default:
                return (404, "{}", null);
        }
    }

    private (int, string, string?) Token(NameValueCollection form)
    {
        // Client credentials are checked before the grant is recorded, so Grants lists only
        // requests from the configured client.
        if (form["client_id"] != ClientId || form["client_secret"] != ClientSecret)
            return (401, """{"error":"invalid_client"}""", null);
        var grant = form["grant_type"]!;
        Grants.Add(grant);
        var accepted = grant switch
        {
            "password" => form["username"] == "farmer" && form["password"] == "secret",
            "refresh_token" => form["refresh_token"] == "refresh-1",
            "authorization_code" => form["code"] == "code-1",
            _ => false,
        };
        if (!accepted)
            return (400, """{"error":"invalid_grant"}""", null);
        // Every accepted grant issues a new token access-N and makes the previous one stale.
        LatestAccessToken = $"access-{++issued}";
        // A refresh answer carries no refresh token, so the client has to keep refresh-1.
        var refresh = grant == "refresh_token" ? "" : ",\"refresh_token\":\"refresh-1\"";
        return (200, $$"""{"access_token":"{{LatestAccessToken}}","token_type":"bearer","expires_in":3600{{refresh}}}""", null);
    }
}
