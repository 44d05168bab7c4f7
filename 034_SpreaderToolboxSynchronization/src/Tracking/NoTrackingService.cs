/*
 * Implements tracking by writing events to the debug log and sending them nowhere.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;

namespace SpreaderToolbox.Synchronization.Tracking {
    public class NoTrackingService : ITrackingService {
        private ILogger<NoTrackingService> logger;

        public NoTrackingService(ILoggerFactory loggerFactory) => logger = loggerFactory.CreateLogger(this);

        /// <summary>
        /// A call with null properties logs nothing; otherwise it logs "event=" plus the name,
        /// followed by one key=value line per property, for example "event=x\nsize=3".
        /// </summary>
        public void Track(string eventName, IDictionary<string, string>? properties = null) {
            if (properties is null) {
                return;
            }

            var result = new List<string> {
                "event=" + eventName
            };

            foreach (var (key, value) in properties) {
                result.Add(key + '=' + value);
            }

            logger.LogDebug(string.Join("\n", result));
        }
    }
}
