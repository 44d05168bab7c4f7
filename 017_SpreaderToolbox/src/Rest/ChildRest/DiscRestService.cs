/*
 * REST client for disc master data, with all request handling inherited from BaseRestService.
 */
using System.Net.Http;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.Configurations;
using SpreaderToolbox.DependencyServices.RestInterfaces;

namespace SpreaderToolbox.Rest.ChildRest;

public class DiscRestService : BaseRestService<Disc>, IDiscRestService
{
  #region Constructor

  /// <summary>
  /// Points the inherited BaseRestService&lt;Disc&gt; operations at the discs endpoint by scoping
  /// the configuration once at construction.
  /// </summary>
  public DiscRestService(IApiEndpointConfiguration configuration,
                         IApiFactory apiFactory,
                         ILoggerFactory loggerFactory)
    : base(configuration.ForEndpoint("toolbox/api/discs"),
           apiFactory,
           loggerFactory) { }

  #endregion
}
