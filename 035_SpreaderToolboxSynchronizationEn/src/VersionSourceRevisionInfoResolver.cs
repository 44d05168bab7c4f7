/*
 * Builds the revision info for one entity id by querying the left, local and right version sources
 * concurrently, then hands the result to a postprocessor. Whenever the postprocessor reports any
 * outcome other than PROCESSED, all three sources are queried afresh and processed again, up to a
 * fixed cap. The last postprocessed info is returned either way.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SpreaderToolbox.Synchronization.Entities {
    /// <summary>
    /// A RevisionInfoResolver based on <see cref="IEntityVersionSource"/> instances.
    /// </summary>
    public sealed class VersionSourceRevisionInfoResolver<TEntity>(
        IEntityVersionSource leftSource,
        IEntityVersionSource localSource,
        IEntityVersionSource rightSource,
        IRevisionInfoPostprocessor? postProcessor = null
    ) : IRevisionInfoResolver {
        /// <summary>
        /// Maximum reevaluations of revision information for postprocesors.
        /// </summary>
        private const uint MAX_REEVALUATIONS = 5u;

        private readonly IEntityVersionSource leftSource = leftSource;
        private readonly IEntityVersionSource localSource = localSource;
        private readonly IEntityVersionSource rightSource = rightSource;
        /// <summary>
        /// A null argument falls back to a postprocessor that returns the info unchanged as
        /// PROCESSED, so Resolve then makes exactly one pass.
        /// </summary>
        private readonly IRevisionInfoPostprocessor postProcessor =
            postProcessor ?? new NoOpPostprocessor();

        /// <summary>
        /// Resolve the <see cref="RevisionInfo"/> for a specific id by calling
        /// the three stored <see cref="IEntityVersionSource"/> instances.
        /// </summary>
        public async Task<RevisionInfo> Resolve(
            EntityId id,
            CancellationToken cancellationToken = default
        ) {
            var reevaluations = 0;

            RevisionInfo info;
            bool retry;
            do {
                info = await DoResolve(id, cancellationToken).ConfigureAwait(false);
                var (result, outcome) = await postProcessor
                    .Process(info, cancellationToken)
                    .ConfigureAwait(false);

                (info, var postprocessorOutcome) = (result, outcome);

                reevaluations++;

                // The counter is incremented before this check, so with MAX_REEVALUATIONS of 5 a
                // postprocessor that never reports PROCESSED gets six passes: after the sixth, 6
                // <= 5 fails and that info is returned as it stands.
                retry =
                    postprocessorOutcome switch {
                        PostprocessingOutcome.PROCESSED => false,
                        _ => true
                    }
                    && reevaluations <= MAX_REEVALUATIONS;
            } while (retry);

            return info;
        }

        private async Task<RevisionInfo> DoResolve(
            EntityId id,
            CancellationToken cancellationToken
        ) {
            var left = leftSource.Determine(id, cancellationToken);
            var local = localSource.Determine(id, cancellationToken);
            var right = rightSource.Determine(id, cancellationToken);

            // The three Determine calls start without being awaited, so they run concurrently;
            // awaiting WhenAll first means reading Result below doesn't block, and an exception
            // from any source surfaces here.
            await Task.WhenAll(left, local, right).ConfigureAwait(false);

            var info = new RevisionInfo(
                typeof(TEntity),
                id,
                left.Result,
                local.Result,
                right.Result
            );

            return info;
        }

        private sealed class NoOpPostprocessor : IRevisionInfoPostprocessor {
            public Task<PostprocessedRevisionInfo> Process(
                RevisionInfo info,
                CancellationToken cancellationToken
            ) => Task.FromResult(new PostprocessedRevisionInfo(info, PostprocessingOutcome.PROCESSED));
        }
    }
}
