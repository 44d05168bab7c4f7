/*
 * Generic JSON reply envelope mapping the "data" and "errors" keys; either part may be null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;


namespace Selviria.IoM.AppFramework.Licensing.Server.Dto
{
  [ExcludeFromCodeCoverage]
  internal sealed class Response<T>
    where T : class
  {

    public Response (T data, IReadOnlyList<ResponseError> errors)
    {
      Data = data;
      Errors = errors;
    }


    /// <summary>
    /// The data-only and errors-only constructors leave the other property null, so readers should
    /// test each for null.
    /// </summary>
    internal Response (T data)
    {
      Data = data;
    }


    internal Response (IReadOnlyList<ResponseError> errors)
    {
      Errors = errors;
    }


    [JsonProperty("data")]
    public T? Data
    {
      get;
    }


    [JsonProperty("errors")]
    public IReadOnlyList<ResponseError>? Errors
    {
      get;
    }
  }
}
