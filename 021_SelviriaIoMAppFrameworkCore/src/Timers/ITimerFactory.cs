/*
 * Declares creation of one-shot delays, either for a duration or until a timestamp, and of
 * intervals that repeatedly run an asynchronous callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Core.Timers
{
    public interface ITimerFactory
    {
        IDelay NewDelay(TimeSpan delayTimeSpan, Action delayElapsedCallback);

        IDelay StartDelayUntil(DateTimeOffset timestamp, Action delayElapsedCallback);

        /// <summary>
        /// The interval callback is given a cancellation token and returns a task, and an overload
        /// can hold back the first run by startAfter.
        /// </summary>
        IInterval NewInterval(TimeSpan interval, Func<CancellationToken, Task> callback);
        IInterval NewInterval(TimeSpan interval, Func<CancellationToken, Task> callback, TimeSpan startAfter);
    }
}
