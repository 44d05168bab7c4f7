/*
 * REST client for diary records, relying entirely on BaseRestService for its operations.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.Configurations;
using SpreaderToolbox.DependencyServices.RestInterfaces;

namespace SpreaderToolbox.Rest.ChildRest;

public class DiaryRestService : BaseRestService<Diary>, IDiaryRestService
{
  #region Constructor

  /// <summary>
  /// Narrows the shared endpoint configuration to the diaries path. Every call inherited from
  /// BaseRestService&lt;Diary&gt; then targets that resource.
  /// </summary>
  public DiaryRestService(IApiEndpointConfiguration configuration,
                          IApiFactory apiFactory,
                          ILoggerFactory loggerFactory)
    : base(configuration.ForEndpoint("toolbox/api/diaries"),
           apiFactory,
           loggerFactory) { }

  #endregion
}
