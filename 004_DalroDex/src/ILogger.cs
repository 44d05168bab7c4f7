using System;

namespace DalroDex
{
    /// <summary>
    /// Tagged log lines at four severities; Logger and TextWriterLogger implement it.
    /// </summary>
    public interface ILogger
    {
        void Debug(String tag, String msg);

        void Info(String tag, String msg);

        void Warn(String tag, String msg);

        void Error(String tag, String msg);
    }
}
