/*
 * Routes legacy ILoggingProvider calls into the Microsoft.Extensions.Logging factory held by the
 * FrameworkSetup given at construction. Messages are logged under their tag as the category, and
 * exceptions are logged under the fixed Compat category. Each call creates its logger from the
 * factory rather than keeping one.
 */
using System;
using Microsoft.Extensions.Logging;
using Selviria.IoM.AppFramework.Core.Setup;

namespace Selviria.IoM.AppFramework.Core.Logging
{
    internal sealed class CompatProvider : ILoggingProvider
    {
        public const string CATEGORY = "Compat";

        private readonly FrameworkSetup setup;

        public CompatProvider(FrameworkSetup setup) => this.setup = setup;

        public void ReportException(Exception ex)
        {
            // The key/value and dictionary overloads below end here, so their extra data is
            // dropped and only the exception is logged at Error.
            GetLogger().LogError(ex, null);
        }

        public void ReportException(Exception ex, string key, string value)
        {
            ReportException(ex);
        }

        public void ReportException(Exception ex, System.Collections.Generic.Dictionary<string, string> data)
        {
            ReportException(ex);
        }

        public void WriteLogMessage(string tag, string message, LogLevel logLevel)
        {
            GetLogger(tag).Log(Convert(logLevel), message);
        }

        private ILogger GetLogger(string category = null)
        {
            return setup.Log.CreateLogger(category ?? CATEGORY);
        }

        /// <summary>
        /// Inside this namespace the bare name LogLevel means the local enum, so the library enum
        /// has to be spelled out in full. Values outside DEBUG..FATAL, such as 0, map to None.
        /// </summary>
        private static Microsoft.Extensions.Logging.LogLevel Convert(LogLevel level) => level switch
        {
            LogLevel.DEBUG => Microsoft.Extensions.Logging.LogLevel.Debug,
            LogLevel.INFORMATION => Microsoft.Extensions.Logging.LogLevel.Information,
            LogLevel.WARNING => Microsoft.Extensions.Logging.LogLevel.Warning,
            LogLevel.ERROR => Microsoft.Extensions.Logging.LogLevel.Error,
            LogLevel.FATAL => Microsoft.Extensions.Logging.LogLevel.Critical,
            _ => Microsoft.Extensions.Logging.LogLevel.None,
        };
    }
}
