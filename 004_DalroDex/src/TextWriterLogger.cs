/*
 * Writes every message straight to the supplied TextWriter, without severity filtering or
 * queueing.
 */
using System.IO;
using System.Runtime.CompilerServices;

namespace DalroDex
{
    public class TextWriterLogger : ILogger
    {
        private readonly TextWriter writer;

        public TextWriterLogger(TextWriter writer)
        {
            this.writer = writer;
        }

        public void Debug(string tag, string msg)
        {
            Log(tag, msg);
        }

        public void Error(string tag, string msg)
        {
            Log(tag, msg);
        }

        public void Warn(string tag, string msg)
        {
            Log(tag, msg);
        }

        public void Info(string tag, string msg)
        {
            Log(tag, msg);
        }

        /// <summary>
        /// CallerMemberName fills severity with the calling method's name, so Warn("CAN", "x")
        /// writes "Warn CAN x".
        /// </summary>
        private void Log(string tag, string msg, [CallerMemberName] string severity = null)
        {
            writer.WriteLine(severity + " " + tag + " " + msg);
        }
    }
}
