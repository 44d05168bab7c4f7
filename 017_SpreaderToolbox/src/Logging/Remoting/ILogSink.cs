/*
 * Asynchronously posts a batch of BleLog entries to a log sink.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Data;

namespace SpreaderToolbox.Logging.Remoting
{
    public interface ILogSink
    {
        public Task Post(IEnumerable<BleLog> data);
    }
}
