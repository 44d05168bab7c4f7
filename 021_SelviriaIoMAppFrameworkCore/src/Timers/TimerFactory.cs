using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Core.Timers
{
    /// <summary>
    /// Creates delays and intervals that run on the thread pool.
    /// </summary>
    public sealed class TimerFactory : ITimerFactory
    {
        private readonly ITimeSource timeSource;

        public TimerFactory(ITimeSource timeSource) => this.timeSource = timeSource;

        /// <summary>
        /// The span is fixed, so each Start waits the full span again.
        /// </summary>
        public IDelay NewDelay(TimeSpan delayTimeSpan, Action delayElapsedCallback) => new Delay(() => delayTimeSpan, delayElapsedCallback);

        public IDelay StartDelayUntil(DateTimeOffset timestamp, Action delayElapsedCallback)
        {
            // The remaining time is measured at each Start; a timestamp already passed fires at once.
            var delay = new Delay(() => Max(timestamp - timeSource.UtcNow, TimeSpan.Zero), delayElapsedCallback);
            // Started here, unlike NewDelay, whose caller calls Start. A later Start measures the
            // remaining time again.
            delay.Start();
            return delay;
        }

        public IInterval NewInterval(TimeSpan interval, Func<CancellationToken, Task> callback) => new Interval(interval, callback, TimeSpan.Zero);

        public IInterval NewInterval(TimeSpan interval, Func<CancellationToken, Task> callback, TimeSpan startAfter) => new Interval(interval, callback, startAfter);

        private static TimeSpan Max(TimeSpan a, TimeSpan b) => a > b ? a : b;

        /// <summary>
        /// Shared Start/Stop handling: each Start replaces the running cycle with a new one.
        /// </summary>
        private abstract class RuntimeControlled : SafeDisposable
        {
            private readonly object gate = new();
            private CancellationTokenSource? running;

            public void Start(CancellationToken cancellationToken = default)
            {
                EnsureUndisposed();
                CancellationToken cycle;
                lock (gate)
                {
                    // The previous cycle's token is cancelled first. Its Run then returns without
                    // firing, so two cycles never both complete.
                    running?.Cancel();
                    running?.Dispose();
                    // Linked to the caller's token, so a Stop, a new Start or the caller's cancel
                    // each end this cycle.
                    running = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                    // The token is captured under the lock, so this Run keeps its own cycle's
                    // token even if another Start follows at once.
                    cycle = running.Token;
                }

                // Not awaited: an exception escaping Run stays in the discarded task and reaches
                // no caller.
                _ = Task.Run(() => Run(cycle));
            }

            public void Stop()
            {
                lock (gate)
                {
                    running?.Cancel();
                    running?.Dispose();
                    running = null;
                }
            }

            protected abstract Task Run(CancellationToken cancellationToken);

            /// <summary>
            /// Disposing only stops the current cycle.
            /// </summary>
            protected override void Dispose(bool disposing) => Stop();
        }

        private sealed class Delay : RuntimeControlled, IDelay
        {
            private readonly Func<TimeSpan> delay;
            private readonly Action callback;

            public Delay(Func<TimeSpan> delay, Action callback)
            {
                this.delay = delay;
                this.callback = callback;
            }

            protected override async Task Run(CancellationToken cancellationToken)
            {
                try
                {
                    // delay() is evaluated when the cycle runs, so StartDelayUntil measures the
                    // remaining time from that moment.
                    await Task.Delay(delay(), cancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    return;
                }

                // Runs on a pool thread. Cancelling the cycle after the wait has ended does not
                // stop the callback.
                callback();
            }
        }

        private sealed class Interval : RuntimeControlled, IInterval
        {
            private readonly TimeSpan interval;
            private readonly Func<CancellationToken, Task> callback;
            private readonly TimeSpan startAfter;

            public Interval(TimeSpan interval, Func<CancellationToken, Task> callback, TimeSpan startAfter)
            {
                this.interval = interval;
                this.callback = callback;
                this.startAfter = startAfter;
            }

            /// <summary>
            /// Raised on the pool thread that runs the cycle. With no handler, the exception is
            /// dropped and the loop goes on.
            /// </summary>
            public event EventHandler<UnobservedTaskExceptionEventArgs>? ExceptionOccurred;

            protected override async Task Run(CancellationToken cancellationToken)
            {
                try
                {
                    // The first call comes after startAfter. With TimeSpan.Zero it follows Start
                    // at once.
                    await Task.Delay(startAfter, cancellationToken).ConfigureAwait(false);
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        try
                        {
                            await callback(cancellationToken).ConfigureAwait(false);
                        }
                        catch (Exception exception) when (exception is not OperationCanceledException || !cancellationToken.IsCancellationRequested)
                        {
                            // Errors are reported and the loop goes on. An
                            // OperationCanceledException from this cycle's own cancel is not
                            // reported, and it ends the loop through the outer catch.
                            ExceptionOccurred?.Invoke(this, new UnobservedTaskExceptionEventArgs(new AggregateException(exception)));
                        }

                        // The interval runs from the end of one call to the start of the next. For
                        // example, a 1 s interval with a 300 ms callback gives one call every 1.3
                        // s.
                        await Task.Delay(interval, cancellationToken).ConfigureAwait(false);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Stopped
                }
            }
        }
    }
}
