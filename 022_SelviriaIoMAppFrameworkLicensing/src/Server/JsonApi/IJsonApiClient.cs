/*
 * Contract for sending one typed request envelope with a chosen HTTP method to a URI and getting
 * back the typed response envelope, with cancellation.
 */
using Selviria.IoM.AppFramework.Licensing.Server.Dto;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;


namespace Selviria.IoM.AppFramework.Licensing.Server.JsonApi
{
  internal interface IJsonApiClient
  {
    Task<Response<TResponse>> SendAsync<TRequest, TResponse>
      (HttpMethod method, Uri requestUri, Request<TRequest> request, CancellationToken cancellationToken = default)
        where TRequest : class
        where TResponse : class;
  }
}
