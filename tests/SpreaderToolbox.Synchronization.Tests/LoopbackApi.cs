using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SpreaderToolbox.Synchronization.Tests;

/// <summary>
/// The API on loopback: answers "METHOD /path" with what the handler makes of the request and its body, and counts the calls.
/// </summary>
public sealed class LoopbackApi : IDisposable
{
    private readonly HttpListener listener = new();
    public readonly ConcurrentDictionary<string, Func<HttpListenerRequest, string, (int Status, byte[] Body)>> Routes = new();
    public readonly ConcurrentDictionary<string, int> Calls = new();

    public LoopbackApi()
    {
        // HttpListener needs a concrete port in its prefix, so port 0 lets the system choose a
        // free one that is then reused.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        BaseAddress = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        listener.Prefixes.Add(BaseAddress);
        listener.Start();
        // Serving runs in the background until Dispose closes the listener.
        _ = Serve();
    }

    public string BaseAddress { get; }

    public void Json(string route, string json) => Routes[route] = (_, _) => (200, Encoding.UTF8.GetBytes(json));

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // GetContextAsync throws once the listener is closed; that ends the loop.
            try { context = await listener.GetContextAsync(); } catch { return; }
            // The route key leaves out the query string, so "GET /path?x=1" matches "GET /path".
            string route = $"{context.Request.HttpMethod} {context.Request.Url!.AbsolutePath}";
            // Calls are counted before routing, so requests that get a 404 count too.
            Calls.AddOrUpdate(route, 1, (_, n) => n + 1);
            string body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            // A route with no handler gets 404 and an empty body.
            var (status, bytes) = Routes.TryGetValue(route, out var handler) ? handler(context.Request, body) : (404, Array.Empty<byte>());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    public int CallsTo(string route) => Calls.TryGetValue(route, out var n) ? n : 0;

    public void Dispose() => listener.Close();
}
