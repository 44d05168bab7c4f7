using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Functional;

#nullable enable

namespace SpreaderToolbox.Synchronization.Models
{
    /// <summary>
    /// Shared state of one sync run: cancellation, progress observation and collected failures.
    /// </summary>
    public interface IContext
    {
        CancellationToken CancellationToken { get; }
        DateTimeOffset StartedAt { get; }
        SynchronizationModeRequest Mode { get; }
        /// <summary>
        /// Disposing the returned handle ends the subscription; errors reach observers as Result
        /// values instead of through OnError.
        /// </summary>
        IDisposable Observe(IObserver<Result<PercentProgress, Exception>> observer);
        bool HasFailures { get; }
        IEnumerable<Exception> Failures { get; }
        /// <summary>
        /// Free-form settings for the run, keyed by string.
        /// </summary>
        IDictionary<string, object> Options { get; }

        void Cancel();
        /// <summary>
        /// Returns this same context once it completes; the token cancels only the wait, not the
        /// run.
        /// </summary>
        Task<IContext> WaitForCompletion(CancellationToken cancellationToken = default);

        /// <summary>
        /// Switches to a new, forwarded <see cref="CancellationToken"/>
        /// from e. g. the session.
        /// </summary>
        /// <param name="cancellationToken">new <see cref="CancellationToken"/> to listen for</param>
        void UpdateCancellationToken(CancellationToken cancellationToken);
    }
}
