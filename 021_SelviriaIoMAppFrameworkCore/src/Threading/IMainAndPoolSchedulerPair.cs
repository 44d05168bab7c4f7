/*
 * Declares a pair of task schedulers, one for the main thread and one for the thread pool. Each
 * Start method runs an action or a function on one of them and returns the task, with an optional
 * cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Core.Threading
{
    public interface IMainAndPoolSchedulerPair
    {
        TaskScheduler MainThreadScheduler { get; }
        TaskScheduler ThreadPoolScheduler { get; }

        Task StartOnMain(Action action, CancellationToken cancellationToken = default);
        Task<TResult> StartOnMain<TResult>(Func<TResult> func, CancellationToken cancellationToken = default);

        Task StartPooled(Action action, CancellationToken cancellationToken = default);
        Task<TResult> StartPooled<TResult>(Func<TResult> func, CancellationToken cancellationToken = default);
    }
}
