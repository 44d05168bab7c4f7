// Stands in for a phone's UI thread: one thread running posted work in order, with its SynchronizationContext,
// timers (Device.StartTimer) and the animation ticker.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Headless
{
    public sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;
        long lastActivity = Environment.TickCount64;
        int busy;

        public MainLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "Main" };
            thread.Start();
        }

        /// <summary>Errors thrown by work on the main thread (a phone would crash); printed and kept here.</summary>
        public ConcurrentQueue<Exception> Errors { get; } = new ConcurrentQueue<Exception>();

        public bool IsMainThread => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Exchange(ref lastActivity, Environment.TickCount64);
            queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(_ => { try { d(state); } catch (Exception ex) { error = ex; } finally { done.Set(); } }, null);
            done.Wait();
            if (error != null)
                throw error;
        }

        public override SynchronizationContext CreateCopy() => this;

        public void Post(Action action) => Post(_ => action(), null);

        /// <summary>Runs func on the main thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> func)
        {
            T result = default;
            Send(_ => result = func(), null);
            return result;
        }

        /// <summary>Calls callback on the main thread every interval while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>Waits until the main thread has had nothing to do for quiet (or until max has passed).</summary>
        public bool WaitForIdle(TimeSpan quiet, TimeSpan max)
        {
            var end = Environment.TickCount64 + (long)max.TotalMilliseconds;
            while (Environment.TickCount64 < end)
            {
                if (queue.Count == 0 && Volatile.Read(ref busy) == 0 &&
                    Environment.TickCount64 - Interlocked.Read(ref lastActivity) >= quiet.TotalMilliseconds)
                    return true;
                Thread.Sleep(10);
            }
            return false;
        }

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                Volatile.Write(ref busy, 1);
                try
                {
                    callback(state);
                }
                catch (Exception ex)
                {
                    Errors.Enqueue(ex);
                    Console.Error.WriteLine("[main thread] " + ex);
                }
                finally
                {
                    Interlocked.Exchange(ref lastActivity, Environment.TickCount64);
                    Volatile.Write(ref busy, 0);
                }
            }
        }

        /// <summary>The animation clock: ticks on the main thread about 60 times a second while animations run.</summary>
        internal sealed class LoopTicker : Ticker
        {
            readonly MainLoop loop;
            Timer timer;

            public LoopTicker(MainLoop loop) => this.loop = loop;

            protected override void EnableTimer() =>
                timer = new Timer(_ => loop.Post(() => SendSignals()), null, 0, 16);

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }
}
