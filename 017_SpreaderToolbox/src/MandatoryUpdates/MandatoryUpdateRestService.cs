/*
 * Asks the server whether the installed app version still works alongside the store version. A GET
 * to the compatibility endpoint carries both versions as query parameters and an api-version
 * header. A success status gives true, Bad Request gives false, and any other status throws.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.Configurations;
using SpreaderToolbox.Rest;

namespace SpreaderToolbox.MandatoryUpdates {
  public sealed class MandatoryUpdateRestService : BaseRestService<object>, IMandatoryUpdateRestService {
    private const string ApiVersion = "2.0";

    private const HttpStatusCode NotCompatibleStatusCode = HttpStatusCode.BadRequest;

    private const string LogTag = "MandatoryUpdate";

    public MandatoryUpdateRestService(
      IApiEndpointConfiguration configuration,
      IApiFactory apiFactory,
      ILoggerFactory loggerFactory
    ) : base(configuration.ForEndpoint("toolbox/api/version-check/compatibility"), apiFactory, loggerFactory) { }

    public async Task<bool> AreVersionsCompatible(
      Version installedVersion,
      Version storeVersion,
      CancellationToken cancellationToken = default
    ) {
      Logger.LogError($"[{LogTag}] checking versions installed={installedVersion}; store={storeVersion}");

      var client = await CreateClientWithCredentials().ConfigureAwait(false);

      // Parsing an empty string gives a collection whose ToString URL-encodes its pairs, so 1.2.0
      // and 1.3.0 yield installedVersion=1.2.0&storeVersion=1.3.0.
      var query = HttpUtility.ParseQueryString(string.Empty);
      query.Add("installedVersion", installedVersion.ToString());
      query.Add("storeVersion",     storeVersion.ToString());

      client.DefaultRequestHeaders.Add("api-version", ApiVersion);

      var response = await client.GetAsync($"{BaseUrl}?{query}", cancellationToken
      ).ConfigureAwait(false);

      if (response.IsSuccessStatusCode)
        return true;

      // Only Bad Request counts as not compatible. Other errors, such as 500, throw, so callers
      // can tell them apart from a real answer.
      if (response.StatusCode == NotCompatibleStatusCode)
        return false;

      throw new HttpRequestException($"Unexpected status code ({response.StatusCode})!");
    }
  }
}
