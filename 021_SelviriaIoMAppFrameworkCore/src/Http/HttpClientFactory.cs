using System.Collections.Concurrent;
using System.Net.Http;

namespace Selviria.IoM.AppFramework.Core.Http
{
    /// <summary>
    /// Creates clients over the handler set for their name, or over one shared default handler.
    /// The handlers live as long as the factory; the clients do not own them.
    /// </summary>
    public sealed class HttpClientFactory : SafeDisposable, IHttpClientFactory
    {
        private readonly ConcurrentDictionary<string, HttpMessageHandler> handlers = new();
        private readonly HttpMessageHandler defaultHandler = new HttpClientHandler();

        public HttpClient CreateClient(string name)
        {
            EnsureUndisposed();
            return new HttpClient(GetHttpMessageHandler(name), disposeHandler: false);
        }

        public HttpMessageHandler GetHttpMessageHandler(string name) =>
            handlers.TryGetValue(name, out var handler) ? handler : defaultHandler;

        public void SetHttpMessageHandler(string name, HttpMessageHandler messageHandler)
        {
            EnsureUndisposed();
            handlers[name] = messageHandler;
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            foreach (var handler in handlers.Values)
            {
                handler.Dispose();
            }
            defaultHandler.Dispose();
        }
    }
}
