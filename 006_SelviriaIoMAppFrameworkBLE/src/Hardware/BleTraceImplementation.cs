/*
 * Routes the BLE plugin's trace output into a logger with the category "CAN2BLE", formatting each
 * message with its arguments and writing it at debug level. RegisterAtPlugin installs the
 * callback, replacing whatever callback the plugin held, and nothing is written until Enabled is
 * set.
 */
using Microsoft.Extensions.Logging;
using System;

namespace Selviria.IoM.AppFramework.BLE.Hardware
{
    internal sealed class BleTraceImplementation
    {
        private readonly ILogger logger;

        public BleTraceImplementation(ILoggerFactory logger)
        {
            this.logger = logger.CreateLogger("CAN2BLE");
        }

        public Boolean Enabled { get; set; }

        public void RegisterAtPlugin()
        {
            Plugin.BLE.Abstractions.Trace.TraceImplementation = Callback;
        }

        private void Callback(string message, object[] arguments)
        {
            if (!Enabled)
            {
                return;
            }

            // Both checks come before string.Format, so when tracing is off or debug logging is
            // disabled the message is never formatted.
            if (!logger.IsEnabled(LogLevel.Debug))
            {
                return;
            }

            message = string.Format(System.Globalization.CultureInfo.CurrentCulture, message, arguments);

            logger.LogDebug(message);
        }
    }
}
