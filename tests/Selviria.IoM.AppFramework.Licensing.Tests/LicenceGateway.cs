/*
 * Runs an HttpListener on a free loopback port and answers each request in a background loop,
 * recording its path and body before Answer picks a status and JSON:API body. Dispose closes the
 * listener, which ends the loop.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Selviria.IoM.AppFramework.Licensing.Tests;

/// <summary>
/// Stands in for the licence gateway on loopback: it answers the JSON:API licence queries of a
/// signed-in caller as the gateway would for a machine without licences, always refusing, or fails
/// with a server error while <see cref="Failing"/> is set.
/// </summary>
internal sealed class LicenceGateway : IDisposable
{
    public const string AccessToken = "gateway-access-token";

    private readonly HttpListener listener = new();

    public LicenceGateway()
    {
        // Port 0 makes the system assign a free loopback port; the probe is stopped right after
        // its port is read so the HttpListener can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        BaseUri = new Uri($"http://127.0.0.1:{port}/api/");
        listener.Prefixes.Add(BaseUri.AbsoluteUri);
        listener.Start();
        _ = Task.Run(Serve);
    }

    public Uri BaseUri { get; }

    public bool Failing { get; set; }

    /// <summary>Path and body of each request, in order.</summary>
    public List<(string Path, string Body)> Requests { get; } = new();

    public void Dispose() => listener.Close();

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            // The body is recorded before Answer runs, so refused and failing requests appear in
            // Requests too.
            using (var reader = new StreamReader(context.Request.InputStream))
                Requests.Add((context.Request.Url!.AbsolutePath, await reader.ReadToEndAsync()));
            var (status, body) = Answer(context.Request);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/vnd.api+json";
            var bytes = Encoding.UTF8.GetBytes(body);
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    /// <summary>
    /// Checks run in a fixed order: Failing wins over all, then the bearer token, then method and
    /// content type, then the path. For example, a GET with the right token gets 400, and with a
    /// wrong token 401.
    /// </summary>
    private (int, string) Answer(HttpListenerRequest request)
    {
        if (Failing)
            return (500, "");
        if (request.Headers["Authorization"] != $"Bearer {AccessToken}")
            return (401, """{"errors":[{"status":401,"title":"Unauthorized","detail":"invalid access token"}]}""");
        if (request.HttpMethod != "POST" || request.ContentType != "application/vnd.api+json")
            return (400, """{"errors":[{"status":400,"title":"Bad Request","detail":"JSON:API POST expected"}]}""");
        var path = request.Url!.AbsolutePath;
        // Paths starting with /api/licences/type/ and the single path /api/licenses/all/machine
        // get 200 with an empty data array; any other path gets 404.
        return path.StartsWith("/api/licences/type/") || path == "/api/licenses/all/machine"
            ? (200, """{"meta":{"version":1},"data":[]}""")
            : (404, """{"errors":[{"status":404,"title":"Not Found","detail":"no such endpoint"}]}""");
    }
}
