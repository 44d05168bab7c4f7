/*
 * Holds the ordered steps planned for one revision and runs them strictly one after another. Each
 * step gets its own sub-context of the caller's context, named after the step's runtime type. A
 * failing step marks its sub-context failed and rethrows, so no later step runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using SpreaderToolbox.Synchronization.Models;

namespace SpreaderToolbox.Synchronization.Entities;

/// <summary>
/// A plan for a synchronization.
/// </summary>
sealed class SynchronizationPlan(
    RevisionInfo revisionInfo,
    IReadOnlyList<ISynchronization> steps,
    ILoggerFactory logger
) : ISynchronizationPlan {
    private readonly RevisionInfo revisionInfo = revisionInfo;
    /// <summary>
    /// Every plan logs under the category name "Sync".
    /// </summary>
    private readonly ILogger logger = logger.CreateLogger("Sync");

    /// <inheritdoc/>
    public async Task Perform(
        IMutableContext context,
        CancellationToken cancellationToken = default
    ) {
        foreach (var step in Steps) {
            var subContext = context.CreateSubContext(step.GetType().FullName!);
            try {
                logger.LogDebug($"Performing synchronization step {step}", [step]);

                await step.Perform(subContext, cancellationToken).ConfigureAwait(false);
            } catch (Exception e) {
                subContext.Failed(e);
                throw;
            } finally {
                // Runs after Failed as well, so every started sub-context is completed exactly
                // once whether its step succeeds or throws.
                subContext.Complete();
            }
        }
    }

    /// <inheritdoc/>
    public IReadOnlyList<ISynchronization> Steps { get; } = steps;

    /// <inheritdoc/>
    public override string ToString() {
        var stepCount = Steps.Count;

        var builder = new StringBuilder(
            $"Synchronization plan for {revisionInfo} consists of {stepCount} steps"
        );

        // With no steps the text ends at the header with no colon; otherwise each step follows on
        // its own line, numbered from 1, e.g. " #3: ..." for the third.
        if (stepCount <= 0) {
            return builder.ToString();
        } else {
            builder.AppendLine(":");
            for (var i = 0; i < stepCount; i++) {
                var step = Steps[i];
                builder.AppendLine($" #{i + 1}: {step}");
            }

            return builder.ToString();
        }
    }
}
