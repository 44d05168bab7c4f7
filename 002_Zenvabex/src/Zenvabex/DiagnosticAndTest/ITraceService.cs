/*
 * Accepts trace lines filed under a path, and must be disposed after use.
 */
using System;

namespace Zenvabex.DiagnosticAndTest
{
    public interface ITraceService : IDisposable
    {
        void AddLine(string path, TraceData line);
    }
}
