/*
 * Collects CAN trace lines in memory and writes them to files on Dispose. AddLine queues a path
 * and data pair. A thread started by the constructor takes the pairs in order, gives each a
 * running number, formats it as a semicolon-separated line and appends it to a text buffer for its
 * path, starting each new buffer with a header row. Dispose writes each buffer to its path, then
 * cancels and joins the thread.
 */
namespace Zenvabex.DiagnosticAndTest
{
    using System;
    using System.Collections.Concurrent;
    using System.Text;
    using System.Threading;
    using API.Logging;
    using ILogger = API.Logging.ILogger;

    /// <summary>
    /// Class for writing can message traces to files
    /// </summary>
    public class TraceService : ITraceService
    {
        /// <summary>
        /// The queue of trace lines waiting to be appended
        /// </summary>
        private BlockingCollection<Tuple<string, TraceData>> stringQueue;

        /// <summary>
        /// The thread running for can trace service
        /// </summary>
        private Thread thread;

        /// <summary>
        /// The time of the program start
        /// </summary>
        private long startTicks;

        /// <summary>
        /// The counter for the message received
        /// </summary>
        private int counter;

        /// <summary>
        /// The token comming from the cancellation source for operation control
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Per-path text, filled by the worker thread and read by Dispose; files are written only
        /// from here, at Dispose.
        /// </summary>
        private ConcurrentDictionary<string, StringBuilder> traces;

        private ILogger logger;

        public TraceService(ILogger logger)
        {
            this.logger = logger;
            this.cancellationTokenSource = new CancellationTokenSource();
            this.traces = new ConcurrentDictionary<string, StringBuilder>();
            // Reference point for the Timestamp column, which is a line's SystemTicks minus this
            // value, in milliseconds.
            this.startTicks = DateTime.Now.Ticks;
            this.stringQueue = new BlockingCollection<Tuple<string, TraceData>>();
            // Not marked background, so it keeps the process running until Dispose cancels it.
            this.thread = new Thread(AppendLine);
            this.thread.Start();
        }

        public void AddLine(string path, TraceData line)
        {
            this.stringQueue.Add(new Tuple<string, TraceData>(path, line));
        }

        private void AppendLine()
        {
            try
            {
                while (!this.cancellationTokenSource.IsCancellationRequested)
                {
                    // Blocks until a line is queued; cancellation makes it throw, which ends the
                    // thread through the catch below.
                    var line = this.stringQueue.Take(this.cancellationTokenSource.Token);
                    // One counter serves all paths, so the numbers within one file can skip values
                    // taken by other files.
                    this.counter++;
                    this.CreateHeader(line.Item1);
                    // For example, counter 5, SystemTicks 15000 after start, Time 2.5 ms and ID
                    // 0x123 give 5;1.5;2.5;00000123; before the data columns, with the decimal
                    // separator following the current culture.
                    var text2 = this.counter.ToString() + ";" + TimeSpan.FromTicks(line.Item2.SystemTicks - this.startTicks).TotalMilliseconds + ";" + line.Item2.Time.TotalMilliseconds + ";" + line.Item2.ID.ToString("X8") + ";";
                    // Always eight columns: data AA, BB, CC gives AA;BB;CC;;;;; and then a
                    // newline, and bytes beyond the eighth are not written.
                    for (int i = 0; i < 8; i++)
                    {
                        if (i < line.Item2.Data.Length)
                        {
                            text2 += line.Item2.Data[i].ToString("X2");
                        }

                        if (i < 7)
                        {
                            text2 += ";";
                        }
                        else
                        {
                            text2 += "\n";
                        }
                    }

                    // The indexer cannot miss, because CreateHeader added this path on the same
                    // thread just before.
                    this.traces[line.Item1].Append(text2);
                }
            }
            catch (OperationCanceledException)
            {
                // nothing to do
            }
        }

        private void CreateHeader(string path)
        {
            // The header is added only the first time a path is seen.
            if (!this.traces.ContainsKey(path))
            {
                var sb = new StringBuilder();
                sb.Append("Number; Timestamp ; Time (ms); ID (hex); D0; D1; D2; D3; D4; D5; D6; D7; D...\n");
                this.traces.TryAdd(path, sb);
            }
        }

        public void Dispose()
        {
            foreach (var item in this.traces)
            {
                // WriteAllText replaces any existing file at the path with the whole buffered
                // trace.
                System.IO.File.WriteAllText(item.Key, item.Value.ToString());
            }

            if (this.cancellationTokenSource != null)
            {
                this.cancellationTokenSource.Cancel();
                // Join waits for the worker to leave Take after the cancel.
                this.thread.Join();
                this.cancellationTokenSource.Dispose();
                // Cleared so a second Dispose skips the cancel and join.
                this.cancellationTokenSource = null;
            }
        }
    }
}
