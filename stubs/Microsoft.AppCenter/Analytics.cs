// Stands in for Microsoft.AppCenter.Analytics (package not served; plain stand-in of the analytics service):
// keeps the enabled flag; events are dropped, nothing is sent.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        static readonly ServiceFlag flag = new(typeof(Analytics));

        public static Task SetEnabledAsync(bool enabled) => flag.SetEnabledAsync(enabled);

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}
