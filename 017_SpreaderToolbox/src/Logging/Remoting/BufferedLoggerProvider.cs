/*
 * Gives each category its own BufferedLogger, with its own queue and send loop, all sharing one
 * sink, session id and app version.
 */
using Selviria.IoM.AppFramework.Core;
using Microsoft.Extensions.Logging;

namespace SpreaderToolbox.Logging.Remoting
{
    public sealed class BufferedLoggerProvider : SafeDisposable, ILoggerProvider
    {
        readonly ILogSink sink;
        readonly string sessionId;
        readonly string appVersion;

        public BufferedLoggerProvider(ILogSink sink, string sessionId, string appVersion)
        {
            this.sink = sink;
            this.sessionId = sessionId;
            this.appVersion = appVersion;
        }

        public ILogger CreateLogger(string categoryName) => new BufferedLogger(sink, categoryName, sessionId, appVersion);

        /// <summary>
        /// Nothing is released here; the created loggers and the sink are left as they are.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }
    }
}
