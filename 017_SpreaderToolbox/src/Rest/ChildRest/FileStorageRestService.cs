/*
 * Loads sized images from the server's file storage and uploads Easycheck photos to it. The base
 * class is scoped to the image endpoint. Both methods instead build their own URLs from the kept
 * raw configuration. They use the base class's credentialed client and its response check. Neither
 * method throws to its caller: failures become null or false.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.DTOs;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.Configurations;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.RestInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Exceptions;

namespace SpreaderToolbox.Rest.ChildRest;

public class FileStorageRestService : BaseRestService<string>, IFileStorageRestService
{
  /// <summary>
  /// Kept unscoped so each method can address sibling paths under file-storages rather than the
  /// base image endpoint.
  /// </summary>
  private readonly IApiEndpointConfiguration configuration;
  private readonly IConnectionService connectionService;
  private readonly IReportService reportService;

  public FileStorageRestService(IApiEndpointConfiguration configuration,
                                IApiFactory apiFactory,
                                ILoggerFactory loggerFactory,
                                IConnectionService connectionService, IReportService reportService)
    : base(configuration.ForEndpoint("toolbox/api/file-storages/image"),
           apiFactory,
           loggerFactory)
  {
    this.configuration = configuration;
    this.connectionService = connectionService;
    this.reportService = reportService;
  }

  /// <summary>
  /// Requests the image resized on the server to width by height and returns its bytes. Any
  /// exception is reported, logged and turned into null, so callers must treat null as "no image".
  /// </summary>
  public async Task<byte[]> GetImageFromSystem(string id,
                                               int width,
                                               int height)
  {
    try
    {
      HttpClient client = await CreateClientWithCredentials();
      HttpResponseMessage response = await client
        .GetAsync(configuration
                    .ForEndpoint($"toolbox/api/file-storages/sized-image/{id}/{width}/{height}"));

      // The body is read only after the response has passed the base class's status check.
      ErrorIfnotSuccesState(response);

      Stream stream = await response.Content.ReadAsStreamAsync();

      return ReadStreamToByte(stream);
    }
    catch (HttpRequestException e)
    {
      // Both catch blocks do the same thing: send a crash report, log the message and return null.
      reportService.SendCrashReport(e);
      Logger.LogError(e.Message);
      return null;
    }
    catch (Exception e)
    {
      reportService.SendCrashReport(e);
      Logger.LogError(e.Message);
      return null;
    }
  }

  /// <summary>
  /// Uploads the image as a base64 JSON payload and returns true on success, false on any failure.
  /// </summary>
  public async Task<bool> PushEasycheckImgageOnRemote(MemoryStream image,
                                                       string fileName)
  {
    try
    {
      // Without a connection this throws NoConnectionException, which the matching catch below
      // swallows silently, returning false without logging.
      if (!connectionService.CheckConnectionState())
        throw new NoConnectionException(message: "Currently not connected with the internet!",
                                        state: ConnectionState.NotConnected);
      using HttpClient client = await CreateClientWithCredentials();
      // MemoryStream.ToArray copies the whole buffer regardless of the stream's current position.
      // The size field uses the stream's full Length to match.
      string contentString = Convert.ToBase64String(image.ToArray());

      StringContent content
        = new(JsonConvert.SerializeObject(new EasycheckImageDTO
                                          {
                                            fileName = fileName,
                                            fileType = "image/jpeg",
                                            blob = contentString,
                                            size = image.Length
                                          }), null, "application/json");
      // The last path segment is the bool's text: a fileName like "scan_gray.jpg" posts to
      // ".../easycheck/True", any other name to ".../easycheck/False".
      HttpResponseMessage response = await client
                                          .PostAsync(configuration
                                                       .ForEndpoint($"toolbox/api/file-storages/easycheck/{fileName.Contains("gray")}"),
                                                     content);
      ErrorIfnotSuccesState(response);
      return true;
    }
    catch (HttpRequestException e)
    {
      Logger.LogError(e.Message);
      return false;
    }
    catch (NoConnectionException)
    {
      return false;
    }
    catch (Exception e)
    {
      Logger.LogError(e.Message);
      return false;
    }
  }
}
