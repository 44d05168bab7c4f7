/*
 * Declares named HTTP clients and named message handlers that can be read or replaced, on a
 * factory that is itself disposable.
 */
using System;
using System.Net.Http;

namespace Selviria.IoM.AppFramework.Core.Http
{
    public interface IHttpClientFactory : IDisposable
    {
        HttpClient CreateClient(string name);
        HttpMessageHandler GetHttpMessageHandler(string name);
        void SetHttpMessageHandler(string name, HttpMessageHandler messageHandler);
    }
}
