/*
 * Mirror image of the console message provider: it prints exception reports to the console and
 * ignores log messages. Any extra data is shown in parentheses as key=value text, ahead of the
 * exception's source and message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace Selviria.IoM.AppFramework.Core.Logging
{
    public class ExceptionConsoleLoggingProvider : ILoggingProvider
    {
        public void ReportException(Exception ex)
        {
            Log(ex);
        }

        public void ReportException(Exception ex, string key, string value)
        {
            Log(ex, key + '=' + value);
        }

        public void ReportException(Exception ex, Dictionary<string, string> data)
        {
            // Pairs are joined in the dictionary's enumeration order, so {a:1,b:2} gives a=1, b=2.
            // An empty dictionary yields an empty but non-null string, so the printed line still
            // shows ().
            string extra = String.Join(", ", data.Select(pair => pair.Key + '=' + pair.Value));
            Log(ex, extra);
        }

        public void WriteLogMessage(string tag, string message, LogLevel logLevel)
        {
            // Intentionally empty
        }

        private static void Log(Exception ex, string extra=null)
        {
            if (extra == null)
            {
                Console.WriteLine("An exception occured: " + ex.Source + " " + ex.Message);
            }
            else
            {
                Console.WriteLine("An exception occured (" + extra + "): " + ex.Source + " " + ex.Message);
            }
        }
    }
}
