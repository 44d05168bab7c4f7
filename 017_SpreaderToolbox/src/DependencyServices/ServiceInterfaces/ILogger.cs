/*
 * Writes plain lines, writes formatted lines through params args, and logs exceptions with
 * optional details.
 */
using System;
using System.Collections.Generic;

namespace SpreaderToolbox.DependencyServices.ServiceInterfaces
{
    public interface ILogger
    {
        void WriteLine(string text);

        void WriteLineTime(string text, params object[] args);

        void LogError(Exception e, Dictionary<string, string> infos = null);
    }
}
