/*
 * One JSON reply error mapping status, title and detail, plus a derived message.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;


namespace Selviria.IoM.AppFramework.Licensing.Server.Dto
{
  [ExcludeFromCodeCoverage]
  internal sealed class ResponseError
  {

    public ResponseError (int status, string title, string detail)
    {
      Status = status;
      Title = title;
      Detail = detail;
    }


    [JsonProperty("status")]
    public int Status
    {
      get;
    }


    [JsonProperty("title")]
    public string Title
    {
      get;
    }


    [JsonProperty("detail")]
    public string Detail
    {
      get;
    }


    /// <summary>
    /// Not serialized; both null gives empty text, only one present gives that one, and both give
    /// "Title Detail" joined by one space.
    /// </summary>
    [JsonIgnore]
    public string Message => Title == null
      ? Detail ?? string.Empty
      : Detail == null
        ? Title
        : Title + " " + Detail;
  }
}
