/*
 * Turns each log call into a BleLog record stamped with category, session, app version and local
 * time, queues it, and hands queued records to the sink in batches. Only one Post is in flight at
 * a time, because the pending task is checked and replaced under a lock on the chunk list. Each
 * finished Post starts another attempt, so the queue keeps draining without further log calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Data;
using Microsoft.Extensions.Logging;

namespace SpreaderToolbox.Logging.Remoting
{
    public sealed class BufferedLogger : ILogger
    {
        /// <summary>
        /// Also the capacity of the chunk list, and so the most records one Post call receives.
        /// </summary>
        public const byte CHUNKSIZE = 10;

        readonly ILogSink sink;
        readonly string categoryName;
        readonly string sessionId;
        readonly string appVersion;

        readonly ConcurrentQueue<BleLog> entries = new ConcurrentQueue<BleLog>();
        /// <summary>
        /// Reused staging list that also serves as the lock object serializing TrySendNext.
        /// </summary>
        readonly List<BleLog> chunk = new List<BleLog>(CHUNKSIZE);

        /// <summary>
        /// Task of the latest Post; while it is not completed, a batch counts as in flight.
        /// </summary>
        Task sender;

        public BufferedLogger(ILogSink sink, string categoryName, string sessionId, string appVersion)
        {
            this.sink = sink;
            this.categoryName = categoryName;
            this.sessionId = sessionId;
            this.appVersion = appVersion;
        }

        public bool IsEnabled(LogLevel logLevel) => true;

        public IDisposable BeginScope<TState>(TState state) => null;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            string logMessage = formatter(state, exception);

            BleLog entry = new BleLog()
            {
                Value = $"[{categoryName}] {logMessage}",
                SessionId = sessionId,
                TimeStamp = DateTime.Now,
                Type = logLevel.ToString(),
                AppVersion = appVersion
            };

            entries.Enqueue(entry);

            TrySendNext();
        }

        void TrySendNext()
        {
            lock (chunk)
            {
                // A Post is running, so the entry just queued waits for that Post's continuation.
                if (sender is { IsCompleted: false })
                {
                    return;
                }

                // With 25 queued entries this takes 10, and the following continuations take 10
                // and then 5.
                while ((chunk.Count < chunk.Capacity) && entries.TryDequeue(out var entry))
                {
                    chunk.Add(entry);
                }

                if (chunk.Count <= 0)
                {
                    return;
                }

                // ToArray hands the sink a copy, so clearing the chunk below leaves the posted
                // batch intact.
                sender = sink.Post(chunk.ToArray());
                // The continuation runs whether the Post succeeded, faulted or was canceled.
                sender.ContinueWith(_ =>
                {
                    //Once the send has finished, try sending again until the queue is empty
                    TrySendNext();
                },
                CancellationToken.None, TaskContinuationOptions.RunContinuationsAsynchronously, TaskScheduler.Default);
                chunk.Clear();
            }
        }
    }
}
