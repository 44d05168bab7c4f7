/*
 * REST client for material tests that adds a lookup of a single test by id to the inherited
 * operations.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.Configurations;
using SpreaderToolbox.DependencyServices.RestInterfaces;

namespace SpreaderToolbox.Rest.ChildRest;

public class MaterialTestRestService : BaseRestService<MaterialTest>, IMaterialTestRestService
{
  /// <summary>
  /// Unscoped configuration, kept so the lookup can build its own URL with the id appended.
  /// </summary>
  private readonly IApiEndpointConfiguration _configuration;

  #region Constructor

  public MaterialTestRestService(IApiEndpointConfiguration configuration,
                                 IApiFactory apiFactory,
                                 ILoggerFactory loggerFactory)
    : base(configuration.ForEndpoint("toolbox/api/material-tests"),
           apiFactory,
           loggerFactory)
    => _configuration = configuration;

  #endregion

  /// <summary>
  /// Fetches the test at material-tests/{id}, reads the body as bytes and deserializes it from the
  /// converted string. Any exception is logged and leaves result null, so callers get null both for
  /// failures and for a body that deserializes to null.
  /// </summary>
  public async Task<MaterialTest> GetOneObjectByMaterial(string id)
  {
    MaterialTest result = null;
    try
    {
      // ConfigureAwait(true) resumes on the captured context, for example the UI thread.
      HttpClient client = await CreateClientWithCredentials().ConfigureAwait(true);
      HttpResponseMessage response
        = await client.GetAsync(_configuration.ForEndpoint($"toolbox/api/material-tests/{id}"));
      ErrorIfnotSuccesState(response);
      byte[] resultStream = ReadStreamToByte(await response.Content.ReadAsStreamAsync());
      result = JsonConvert.DeserializeObject<MaterialTest>(ConvertByteToString(resultStream));
    }
    catch (HttpRequestException reqEx)
    {
      Logger.LogError(reqEx.Message);
    }

    catch (Exception ex)
    {
      Logger.LogError(ex.Message);
    }

    return result;
  }
}
