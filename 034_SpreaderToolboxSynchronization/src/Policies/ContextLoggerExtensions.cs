using System;
using Microsoft.Extensions.Logging;
using Polly;

namespace SpreaderToolbox.Synchronization.Policies
{
    public static class ContextLoggerExtensions
    {
        /// <summary>
        /// Key under which the logger is stored in the Polly context; SetLogger overwrites any
        /// earlier value.
        /// </summary>
        private const string LOGGER_KEY = "logger";

        public static void SetLogger(this Context context, ILogger logger) => context[LOGGER_KEY] = logger;

        public static ILogger? GetLogger(this Context context)
        {
            // A missing key or a value that is not an ILogger both give null.
            context.TryGetValue(LOGGER_KEY, out object? loggerResult);
            return loggerResult as ILogger;
        }

        /// <summary>
        /// Invoke the given logging action with the context's logger if possible
        /// </summary>
        /// <param name="context">Context to operate on</param>
        /// <param name="log">Action that performs the logging</param>
        /// <returns>True if logging happened (i.e. context has a logger and log succeeded), else false</returns>
        public static bool TryLog(this Context context, Action<ILogger> log)
        {
            var logger = context.GetLogger();
            if (logger is null)
            {
                return false;
            }
            log(logger);
            return true;
        }
    }
}
