using System;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.AppFramework.Core.Threading
{
    /// <summary>
    /// Starts work on the given main-thread scheduler or on the thread pool.
    /// </summary>
    public class MainAndPoolSchedulerPair : IMainAndPoolSchedulerPair
    {
        public MainAndPoolSchedulerPair(TaskScheduler mainThreadScheduler)
        {
            MainThreadScheduler = mainThreadScheduler ?? throw new ArgumentNullException(nameof(mainThreadScheduler));
        }

        public TaskScheduler MainThreadScheduler { get; }

        /// <summary>
        /// TaskScheduler.Default is the thread pool, whatever scheduler the caller runs on.
        /// </summary>
        public TaskScheduler ThreadPoolScheduler => TaskScheduler.Default;

        /// <summary>
        /// DenyChildAttach stops tasks started inside the action from attaching, so the returned
        /// task completes when the action does.
        /// </summary>
        public Task StartOnMain(Action action, CancellationToken cancellationToken = default) =>
            Task.Factory.StartNew(action, cancellationToken, TaskCreationOptions.DenyChildAttach, MainThreadScheduler);

        /// <summary>
        /// A token cancelled before the task starts leaves the task Canceled without running it.
        /// Once the task is running, the function must watch the token itself.
        /// </summary>
        public Task<TResult> StartOnMain<TResult>(Func<TResult> func, CancellationToken cancellationToken = default) =>
            Task.Factory.StartNew(func, cancellationToken, TaskCreationOptions.DenyChildAttach, MainThreadScheduler);

        public Task StartPooled(Action action, CancellationToken cancellationToken = default) =>
            Task.Factory.StartNew(action, cancellationToken, TaskCreationOptions.DenyChildAttach, ThreadPoolScheduler);

        public Task<TResult> StartPooled<TResult>(Func<TResult> func, CancellationToken cancellationToken = default) =>
            Task.Factory.StartNew(func, cancellationToken, TaskCreationOptions.DenyChildAttach, ThreadPoolScheduler);
    }
}
