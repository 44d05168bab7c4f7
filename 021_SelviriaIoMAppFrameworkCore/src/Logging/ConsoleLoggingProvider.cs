/*
 * Writes tagged log messages to the console, one line each, and ignores every exception report. A
 * WARNING from tag Net prints as 14:03:07.125 WARNING Net timeout, using local time.
 */
using System;

namespace Selviria.IoM.AppFramework.Core.Logging
{
    public class ConsoleLoggingProvider : ILoggingProvider
    {
        public void ReportException(Exception ex)
        {
            // Intentionally empty
        }

        public void ReportException(Exception ex, string key, string value)
        {
            // Intentionally empty
        }

        public void ReportException(Exception ex, System.Collections.Generic.Dictionary<string, string> data)
        {
            // Intentionally empty
        }

        public void WriteLogMessage(string tag, string message, LogLevel logLevel)
        {
            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {logLevel} {tag} {message}");
        }
    }
}
