/*
 * REST client for machine profiles, using only the operations inherited from BaseRestService.
 */
using System;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.Configurations;
using SpreaderToolbox.DependencyServices.RestInterfaces;

namespace SpreaderToolbox.Rest.ChildRest;

public class MachineProfileRestService : BaseRestService<MachineProfile>, IMachineProfileRestService
{
  #region Constructor

  /// <summary>
  /// The Obsolete attribute makes the compiler warn wherever this constructor is called directly.
  /// The instance still targets the machine-profiles endpoint.
  /// </summary>
  [Obsolete]
  public MachineProfileRestService(IApiEndpointConfiguration configuration,
                                   IApiFactory apiFactory,
                                   ILoggerFactory loggerFactory)
    : base(configuration.ForEndpoint("toolbox/api/machine-profiles"),
           apiFactory,
           loggerFactory) { }

  #endregion
}
