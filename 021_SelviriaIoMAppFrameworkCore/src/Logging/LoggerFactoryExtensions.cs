using Microsoft.Extensions.Logging;

namespace Selviria.IoM.AppFramework.Core.Logging
{
    public static class LoggerFactoryExtensions
    {
        /// <summary>
        /// Creates the logger for an instance, named after its type: <c>loggerFactory.CreateLogger(this)</c>.
        /// </summary>
        public static ILogger<T> CreateLogger<T>(this ILoggerFactory loggerFactory, T instance) => new Logger<T>(loggerFactory);
    }
}
