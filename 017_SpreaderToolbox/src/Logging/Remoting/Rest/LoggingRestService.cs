/*
 * Sends batches of BLE log entries to the toolbox bulk-insert endpoint, acting as the log sink on
 * top of the generic REST base.
 */
#nullable enable
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.API;
using SpreaderToolbox.API.Configurations;
using SpreaderToolbox.Services;
using System.Collections.Generic;
using System.Linq;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Data;
using SpreaderToolbox.Rest;

namespace SpreaderToolbox.Logging.Remoting.Rest
{
  public class LoggingRestService : BaseRestService<List<BleLog>>, ILogSink
  {
    /// <summary>
    /// BaseAddress is joined to the path without a separator, so it has to end in a slash.
    /// </summary>
    public LoggingRestService(
      IApiEndpointConfiguration endpointConfiguration,
      IApiFactory apiFactory,
      ILoggerFactory loggerFactory
    ) : base($"{endpointConfiguration.BaseAddress}toolbox/api/ble-log/bulk-insert", apiFactory, loggerFactory) { }
    
    /// <summary>
    /// The sequence is copied into a list, the payload type the base expects.
    /// </summary>
    public Task Post(IEnumerable<BleLog> data) => base.Post(data.ToList());
  }
}
