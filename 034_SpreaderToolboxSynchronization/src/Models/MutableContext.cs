using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core;
using Selviria.IoM.AppFramework.Core.Functional;
using Selviria.IoM.AppFramework.Core.Logging;
using Microsoft.Extensions.Logging;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;
using SpreaderToolbox.Synchronization.Exceptions;
using SpreaderToolbox.Synchronization.Rx;

namespace SpreaderToolbox.Synchronization.Models
{
	/// <summary>
	/// Context that encapsulates the progress of the sync process, immutable view
	/// is <see cref="IContext"/>
	/// </summary>
	public sealed class MutableContext : IMutableContext
	{
		/// <summary>
		/// We want to get updated on the progress
		/// </summary>
		private readonly Observable<Result<PercentProgress, Exception>> progressObserver = new();

		/// <summary>
		/// Identifier for logging
		/// </summary>
		private readonly string identifier;

		/// <summary>
		/// Optional parent context
		/// </summary>
		private readonly MutableContext? parent;

		/// <summary>
		/// Mark us as complete yet?
		/// </summary>
		private bool completed;

		/// <summary>
		/// Updated if underlying tokens change
		/// </summary>
		private CancellationTokenSource? cancellationTokenSource;

		/// <summary>
		/// Completed as soon as this context is completed or has failed
		/// </summary>
		private readonly TaskCompletionSource<IContext> taskCompletionSource = new();

		/// <summary>
		/// Logger for this context
		/// </summary>
		private readonly ILogger? logger;

		/// <summary>
		/// The loggerFactory for sub contexts
		/// </summary>
		private readonly ILoggerFactory? loggerFactory;

		/// <summary>
		/// Create a new context
		/// </summary>
		/// <param name="startedAt">Timestamp of start</param>
		/// <param name="cancellationToken">Token to cancel the context</param>
		/// <param name="identifier">Name for logging</param>
		/// <param name="options">Options of this context</param>
		/// <param name="mode">Mode for synchronization (full, incremental)</param>
		/// <param name="loggerFactory">Optional logger factory to log this context</param>
		public MutableContext(DateTimeOffset startedAt, CancellationToken cancellationToken,
			string identifier = "main", IDictionary<string, object>? options = default,
			SynchronizationModeRequest mode = SynchronizationModeRequest.INCREMENTAL, ILoggerFactory? loggerFactory = default)
		{
			// The options dictionary is copied, so a sub context can change its own options
			// without touching the caller's or the parent's.
			StartedAt = startedAt;
			Options = options == null
				? new Dictionary<string, object>()
				: new Dictionary<string, object>(options);
			this.identifier = identifier;
			Mode = mode;
			this.loggerFactory = loggerFactory;

			// The logger is null when no factory is given, so every logging call below uses the
			// null-conditional operator.
			logger = loggerFactory?.CreateLogger(this);

			// This must run before the first use of CancellationToken, because the property is
			// only assigned inside UpdateCancellationToken.
			UpdateCancellationToken(cancellationToken);
			logger?.LogDebug("opened context {identifier}", IdentifierWithTime);
		}

		/// <summary>
		/// Create a new context
		/// </summary>
		/// <param name="parent">Underlying parent context</param>
		/// <param name="startedAt">Timestamp of start</param>
		/// <param name="cancellationToken">Token to cancel the context</param>
		/// <param name="identifier">Name for logging</param>
		/// <param name="options">Options of this context</param>
		/// <param name="mode">Mode for synchronization (full, incremental)</param>
		/// <param name="loggerFactory">Optional logger factory to log this context</param>
		private MutableContext(MutableContext? parent, DateTimeOffset startedAt, CancellationToken cancellationToken,
			string identifier, IDictionary<string, object>? options = default,
			SynchronizationModeRequest mode = SynchronizationModeRequest.INCREMENTAL, ILoggerFactory? loggerFactory = default)
			: this(startedAt, cancellationToken,
				identifier, options, mode, loggerFactory)
		{
			// The parent is set after the chained constructor has run, so nothing in that
			// constructor can reach the parent.
			this.parent = parent;
		}

		/// <inheritdoc />
		public CancellationToken CancellationToken { get; private set; }

		/// <inheritdoc />
		public DateTimeOffset StartedAt { get; }

		/// <inheritdoc />
		public SynchronizationModeRequest Mode { get; }

		/// <inheritdoc />
		public IDictionary<string, object> Options { get; }

		/// <inheritdoc />
		public IDisposable Observe(IObserver<Result<PercentProgress, Exception>> observer)
		{
			// A new observer gets the current total at once, before any later notifications reach
			// it.
			observer.OnNext(TotalProgressResult());
			return progressObserver.Subscribe(observer);
		}

		/// <summary>
		/// Immutable list of progress reporters to update the progress when needed.
		/// </summary>
		private ImmutableList<PartialProgressReporter> progressReporters =
			ImmutableList<PartialProgressReporter>.Empty;

		/// <inheritdoc />
		public IProgressReporter<PercentProgress> CreatePartialProgressReporter()
		{
			var reporter = new PartialProgressReporter(this);
			// Reporters are never removed from this list. A reporter that is never reported or
			// disposed keeps the average below 1 until the context completes.
			progressReporters = progressReporters.Add(reporter);
			return reporter;
		}

		/// <summary>
		/// Immutable list of sub contexts to this context
		/// </summary>
		private ImmutableList<MutableContext> subContexts = ImmutableList<MutableContext>.Empty;

		/// <inheritdoc />
		public IMutableContext CreateSubContext(string name = "unnamed sub context")
		{
			var subContext = new MutableContext(this, StartedAt, CancellationToken,
				name, Options, Mode, loggerFactory);
			subContexts = subContexts.Add(subContext);
			return subContext;
		}

		/// <summary>
		/// Complete this context
		/// </summary>
		public void Complete()
		{
			logger?.LogDebug("completing context: {identifier}", IdentifierWithTime);
			// The progress is read before completed is set, because once completed is true
			// CalculateTotalProgress always returns 1.
			var wasCompleted = CalculateTotalProgress();
			completed = true;
			// task completion source
			taskCompletionSource.TrySetResult(this);
			// observable
			if (wasCompleted < 1.0f)
			{
				// Observers are only pushed a final 100% update when the last computed value was
				// below 1, so they never get a duplicate full report.
				ReportProgress();
			}

			// The check runs after this context is already marked complete and its task result is
			// set. The exception therefore leaves the context completed, while its observable is
			// never closed.
			var notCompletedContexts = subContexts.Where(sub => !sub.completed)
				.Select(sub => sub.identifier).ToImmutableArray();
			if (notCompletedContexts.Any())
			{
				throw new ContextCompletionException(this, notCompletedContexts);
			}

			if (HasFailures)
			{
				var failureArray = Failures.ToArray();
				// A single failure is passed on unchanged. Two or more failures are wrapped in an
				// AggregateException.
				var exception = failureArray.Length > 1
					? new AggregateException(failureArray)
					: failureArray.First();

				progressObserver.Fail(exception);
			}
			else
			{
				// we don't notify completion if context has failures
				progressObserver.Complete();
			}
		}

		/// <summary>
		/// Failures of every nested sub context also count, at any depth.
		/// </summary>
		public bool HasFailures => failures.Any() || subContexts.Any(s => s.HasFailures);

		/// <summary>
		/// This context's own failures come first, then the failures of each sub context in the
		/// order the sub contexts were created.
		/// </summary>
		public IEnumerable<Exception> Failures
		{
			get
			{
				foreach (var failure in failures)
				{
					yield return failure;
				}

				foreach (var failure in subContexts.SelectMany(sub => sub.Failures))
				{
					yield return failure;
				}
			}
		}

		private ImmutableList<Exception> failures = ImmutableList<Exception>.Empty;

		public void Failed(Exception exception)
		{
			logger?.LogError(exception, "context failed with exception");
			failures = failures.Add(exception);
			var resultFailure = new Result<PercentProgress, Exception>(exception);
			progressObserver.Notify(resultFailure);
			// The failure goes to the direct parent only, not to any context further up the chain.
			parent?.progressObserver.Notify(resultFailure);
			// A failure also finishes WaitForCompletion with this context as the result, and no
			// exception is thrown. Callers have to check HasFailures.
			taskCompletionSource.TrySetResult(this);
		}

		private void ReportProgress()
		{
			progressObserver.Notify(TotalProgressResult());
			// Progress moves up the chain to every ancestor, so the root's observers see changes
			// made in any nested reporter.
			parent?.ReportProgress();
		}

		private Result<PercentProgress, Exception> TotalProgressResult()
		{
			var totalProgress = CalculateTotalProgress();
			var progress = new PercentProgress(totalProgress);
			return new Result<PercentProgress, Exception>(progress);
		}

		/// <inheritdoc />
		public float CalculateTotalProgress()
		{
			if (completed)
			{
				return 1f;
			}

			// Every reporter and every sub context has equal weight. For example, two reporters at
			// 0.5 and 1.0 plus one completed sub context give (0.5 + 1.0 + 1) / 3 ≈ 0.83.
			var contextCount = progressReporters.Count + subContexts.Count;
			if (contextCount == 0)
			{
				// With no reporters and no sub contexts, the progress stays at 0 until Complete is
				// called.
				return 0f;
			}

			// subcontext progress..
			var subContextProgress = subContexts.Sum(s => s.CalculateTotalProgress());
			var ownProgress = progressReporters.Sum(r => r.LastReported.Value);
			var progress = (subContextProgress + ownProgress) / contextCount;
			if (logger?.IsEnabled(LogLevel.Trace) == true)
			{
				logger.LogTrace(
					"progress from context {identifier} is: contextCount={contextCount}; subContextProgress={subContextProgress}; ownProgress={ownProgress}; progress={progress};",
					IdentifierWithTime, contextCount, subContextProgress, ownProgress, progress
				);
			}

			return progress;
		}

		private string ToString(uint level)
		{
			var stringBuilder = new StringBuilder();
			if (parent == null)
			{
				stringBuilder.Append("Context ").Append(identifier);
			}
			else
			{
				stringBuilder.Append("Subcontext ").Append(identifier).Append(" of ").Append(parent.identifier);
			}

			stringBuilder.Append(" at ").Append(CalculateTotalProgress() * 100f).Append("% ");
			if (subContexts.Count > 0)
			{
				stringBuilder.Append("with ").Append(subContexts.Count).Append(" subcontexts");
			}
			else
			{
				stringBuilder.Append("without subcontexts");
			}

			if (completed)
			{
				stringBuilder.Append(", completed");
			}
			else
			{
				stringBuilder.Append(", not completed");
			}

			stringBuilder.Append(", started at ")
				.AppendFormat(CultureInfo.InvariantCulture, "{0:f}", StartedAt)
				.Append(", mode ")
				.Append(Mode);

			if (HasFailures)
			{
				stringBuilder.Append(", has ").Append(Failures.Count()).Append(" failures");
			}
			else
			{
				stringBuilder.Append(", has no failures");
			}

			stringBuilder.AppendLine();
			foreach (var sub in subContexts)
			{
				// Each nested level is indented by one tab more than its parent, so the children
				// of the root get one tab.
				for (uint i = 0; i <= level; i++)
				{
					stringBuilder.Append("\t");
				}

				stringBuilder.Append(sub.ToString(level + 1));
			}

			return stringBuilder.ToString();
		}

		public override string ToString()
		{
			return ToString(0);
		}

		public void Cancel()
		{
			logger?.LogDebug("cancelling context {identifier}", IdentifierWithTime);
			if (cancellationTokenSource?.Token.CanBeCanceled == true)
			{
				// Sub contexts are cancelled before this context completes, so Complete does not
				// throw for sub contexts that are still open.
				cancellationTokenSource.Cancel();
			}

			foreach (var subContext in subContexts)
			{
				subContext.Cancel();
			}

			Complete();
		}

		private sealed class PartialProgressReporter : SafeDisposable, IProgressReporter<PercentProgress>
		{
			private readonly MutableContext context;

			public PercentProgress LastReported { get; private set; }

			public PartialProgressReporter(MutableContext context) => this.context = context;

			public void Report(PercentProgress value)
			{
				LastReported = value;
				context.ReportProgress();
			}

			protected override void Dispose(bool disposing)
			{
				// Disposing a reporter that has not yet reached full progress reports 100%, so the
				// context average can reach 1.
				if (disposing && LastReported.Value < PercentProgress.Full.Value)
				{
					Report(PercentProgress.Full);
				}
			}
		}

		private string IdentifierWithTime => $"{identifier} ({StartedAt.ToString("s", CultureInfo.InvariantCulture)})";

		public void UpdateCancellationToken(CancellationToken cancellationToken)
		{
			// in case this is called multiple time..
			if (cancellationTokenSource != null)
			{
				// The new token is linked with the previous source, so cancelling either the
				// earlier token or the new one cancels this context.
				cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(
					cancellationToken,
					cancellationTokenSource.Token);
			}
			else
			{
				cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(
					cancellationToken);
			}

			// When the external token is cancelled, the context is marked completed, which makes
			// its progress read as 1.
			cancellationToken.Register(() => completed = true);
			CancellationToken = cancellationTokenSource.Token;
			foreach (var subContext in subContexts)
			{
				// The raw token is passed down and each sub context links it with its own source,
				// so cancellation reaches every level.
				subContext.UpdateCancellationToken(cancellationToken);
			}
		}

		/// <inheritdoc />
		public async Task<IContext> WaitForCompletion(CancellationToken cancellationToken = default)
		{
			// When the caller's token is cancelled, the awaited task is cancelled instead of
			// waiting for the context to complete.
			var cancelled = new TaskCompletionSource<IContext>();
			using var registration = cancellationToken.Register(() => cancelled.TrySetCanceled());
			var tasks = subContexts.Select(subContext => subContext.WaitForCompletion(cancellationToken));
			// All sub contexts have to finish before this context's own result is awaited.
			await Task.WhenAll(tasks).ConfigureAwait(false);
			var finished = await Task.WhenAny(taskCompletionSource.Task, cancelled.Task).ConfigureAwait(false);
			return await finished.ConfigureAwait(false);
		}
	}
}
