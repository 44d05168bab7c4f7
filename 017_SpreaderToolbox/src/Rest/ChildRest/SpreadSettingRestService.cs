using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.Configurations;
using SpreaderToolbox.DependencyServices.RestInterfaces;

namespace SpreaderToolbox.Rest.ChildRest;

/// <summary>
/// REST client for spread settings; all calls come from the base class using the
/// "toolbox/api/spread-settings" endpoint.
/// </summary>
public class SpreadSettingRestService : BaseRestService<SpreadSetting>, ISpreadSettingRestService
{
  public SpreadSettingRestService(IApiEndpointConfiguration configuration,
                                  IApiFactory apiFactory,
                                  ILoggerFactory loggerFactory)
  : base(configuration.ForEndpoint("toolbox/api/spread-settings"),
     apiFactory,
     loggerFactory) { }
}
