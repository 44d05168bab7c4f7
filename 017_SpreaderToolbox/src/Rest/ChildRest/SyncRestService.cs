/*
 * Runs the app's data synchronization against the server's app-sync endpoints. It sends a full
 * update request, fetches material data shared through a QR key, and checks which share keys are
 * still valid. Each method follows the same steps: get a credentialed client, allow up to ten
 * minutes, POST JSON to a path built from the unscoped configuration, and deserialize the body
 * only when the status is 200 OK. Failures in the request itself are not caught here and reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Common.AppDataSync;
using Selviria.SelmeRo.CommonTypes.Public.Common.ShareKeyData;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Sync;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.Configurations;
using SpreaderToolbox.DependencyServices.RestInterfaces;
using Xamarin.Essentials;

namespace SpreaderToolbox.Rest.ChildRest;

public class SyncRestService : BaseRestService<AppDataUpdateDeliveryPayload>, ISyncRestService
{
  #region Instance Properties

  /// <summary>
  /// Unscoped configuration, used because every method here posts to app-sync paths rather than the
  /// base endpoint.
  /// </summary>
  private readonly IApiEndpointConfiguration _configuration;

  #endregion

  #region Constructor

  public SyncRestService(IApiEndpointConfiguration configuration,
                         IApiFactory apiFactory,
                         ILoggerFactory loggerFactory)
    : base(configuration.ForEndpoint("toolbox/api/discs"),
           apiFactory,
           loggerFactory)
    => _configuration = configuration;

  #endregion

  #region Instance Methods

  /// <summary>
  /// Posts the update request with the app version in the query string. Returns the delivered
  /// payload, or null for any status other than 200 OK, including other success codes.
  /// </summary>
  public async Task<AppDataUpdateDeliveryPayload> SynchronizeFromData(AppDataUpdateRequestPayload request)
  {
    HttpClient httpClient = await CreateClientWithCredentials();
    // Ten minutes, because a full sync can exceed HttpClient's default 100-second limit.
    httpClient.Timeout = TimeSpan.FromMinutes(10);

    // Dates are written with seven fractional-second digits and no time zone suffix, so the server
    // receives full tick precision.
    StringContent jsonData
      = new(JsonConvert.SerializeObject(request, new JsonSerializerSettings
                                                 {
                                                   DateFormatString = "yyyy-MM-ddTHH:mm:ss.fffffff"
                                                 }),
            Encoding.UTF8,
            "application/json");

    HttpRequestMessage request1 = new()
                                  {
                                    Method = HttpMethod.Post,
                                    RequestUri
                                      = new
                                          (_configuration
                                             .ForEndpoint("toolbox/api/app-sync?appVersion="
                                                          + VersionTracking.CurrentVersion
                                                         )),
                                    Content = jsonData
                                  };

    // ResponseContentRead buffers the whole body before returning, so the later .Result on
    // ReadAsStringAsync does not wait on the network. ConfigureAwait(false) means the rest may run
    // off the UI thread.
    HttpResponseMessage response = await httpClient.SendAsync(request1, HttpCompletionOption.ResponseContentRead)
                                        .ConfigureAwait(false);

    AppDataUpdateDeliveryPayload responsePayload = null;

    if (response.StatusCode == HttpStatusCode.OK)
    {
      responsePayload = JsonConvert
         .DeserializeObject<AppDataUpdateDeliveryPayload>(response.Content.ReadAsStringAsync().Result);
    }

    return responsePayload;
  }

  /// <summary>
  /// Posts the key info and returns the key with its sync package. Returns a pair of nulls if the
  /// status is not 200 OK or the body fails to deserialize; send errors still propagate.
  /// </summary>
  public async Task<KeyValuePair<KeyDto, KeySyncPackage>> SynchronizeFromCustomerData(KeyInfo keyInfo)
  {
    HttpClient httpClient = await CreateClientWithCredentials();
    httpClient.Timeout = TimeSpan.FromMinutes(10);

    StringContent jsonData
      = new(JsonConvert.SerializeObject(keyInfo), Encoding.UTF8, "application/json");

    HttpRequestMessage request = new()
                                 {
                                   Method = HttpMethod.Post,
                                   RequestUri = new(_configuration.ForEndpoint("toolbox/api/app-sync/qr-sync-material")),
                                   Content = jsonData
                                 };

    HttpResponseMessage response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead)
                                        .ConfigureAwait(false);

    // Default pair of nulls, returned unchanged on any non-OK status.
    KeyValuePair<KeyDto, KeySyncPackage> responsePayload = new(null, null);

    if (response.StatusCode == HttpStatusCode.OK)
    {
      try
      {
        responsePayload = JsonConvert
           .DeserializeObject<KeyValuePair<KeyDto, KeySyncPackage>>(response.Content.ReadAsStringAsync().Result);
      }
      catch (Exception ex)
      {
        Logger.LogError(ex.Message);
      }
    }

    return responsePayload;
  }

  /// <summary>
  /// Posts the given keys to the daily-check endpoint and returns the strings the server sends
  /// back. The result is an empty list when the status is not 200 OK.
  /// </summary>
  public async Task<List<string>> CheckValidityOfShareKey(List<KeyDto> keyDtos)
  {
    HttpClient httpClient = await CreateClientWithCredentials();
    httpClient.Timeout = TimeSpan.FromMinutes(10);

    StringContent jsonData
      = new(JsonConvert.SerializeObject(keyDtos),
            Encoding.UTF8,
            "application/json");

    HttpRequestMessage request = new()
                                 {
                                   Method = HttpMethod.Post,
                                   RequestUri = new(_configuration.ForEndpoint("toolbox/api/app-sync/qr-daily-check")),
                                   Content = jsonData
                                 };

    HttpResponseMessage response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead)
                                        .ConfigureAwait(false);

    // Starts empty so a non-OK response yields an empty list rather than null.
    List<string> responsePayload = new();

    if (response.StatusCode == HttpStatusCode.OK)
    {
      responsePayload = JsonConvert.DeserializeObject<List<string>>(response.Content.ReadAsStringAsync().Result);
    }

    return responsePayload;
  }

  #endregion
}
