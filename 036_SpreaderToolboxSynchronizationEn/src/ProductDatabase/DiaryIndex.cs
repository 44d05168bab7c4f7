/*
 * Keeps an in-memory index of the diaries stored on the machine, keyed by product slot, and
 * answers which slot and version belong to a diary id. Reload or EnsureLoaded fills the index
 * through LoadFromRemote: it reads the remote index of database 32, then reads each non-empty
 * product through the shared retry policy. A product becomes a diary entry when it has a diary id
 * and a plain occupied slot when it does not. State records how far loading got, and lookups use
 * it to choose between MISSING and UNKNOWN for diaries that are not found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.AppFramework.Core.Functional;
using Selviria.IoM.ProductDatabase;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Selviria.IoM.ProductDatabase.Participants;
using Selviria.IoM.ProductDatabase.Protocol;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Registry;
using SpreaderToolbox.ProductDatabase;
using SpreaderToolbox.ProductDatabase.Mappings.Properties;
using SpreaderToolbox.ProductDatabase.Models;
using SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase.States;
using SpreaderToolbox.Synchronization.Policies;

namespace SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase
{
    public sealed class DiaryIndex : IDiaryIndex
    {
        /// <summary>
        /// Key under which the retry policy for every remote call is looked up in the policy
        /// registry.
        /// </summary>
        public const string POLICY_NAME = nameof(DiaryIndex);

        /// <summary>
        /// The diaries live in database 1, whose products are addressed as 32 and up.
        /// </summary>
        private const byte DIARY_DATABASE_NUMBER = 1;

        private readonly IProductDatabaseService productDatabaseService;

        private readonly IParticipantInfoService participantInfoService;
        private readonly IAsyncPolicy policy;

        /// <summary>
        /// An in-memory cache of the existing index of this service.
        /// Is <see langword="null"/> if the cache hadn’t yet being loaded.
        /// </summary>
        private HashSet<Either<DiaryInfo, AnyProductSlot>>? cachedIndex;

        private readonly ILogger logger;

        /// <summary>
        /// Reload sets this to UNLOADED first. LoadFromRemote then sets FAILED or FULLYLOADED, and
        /// a product read error can lower FULLYLOADED to PARTIALLYLOADED.
        /// </summary>
        public LoadState State { get; private set; }

        public DiaryIndex(
            IProductDatabaseService productDatabaseService,
            IReadOnlyPolicyRegistry<string> policies,
            IParticipantInfoService participantInfoService,
            ILoggerFactory loggerFactory
        )
        {
            this.productDatabaseService = productDatabaseService;
            // Construction fails if no IAsyncPolicy is registered under POLICY_NAME.
            this.policy = policies.Get<IAsyncPolicy>(POLICY_NAME);
            this.participantInfoService = participantInfoService;
            this.logger = loggerFactory.CreateLogger("Sync");
        }

        /// <summary>
        /// Reloads all diaries from the remote product database, overwriting all currently known diaries.
        /// </summary>
        public async Task Reload(CancellationToken cancellationToken = default)
        {
            // Explicitly discard the index’s cache, so that loading will fall back to its defaults on errors
            // and not preserve known, but potentially outdated versions
            Clear();

            // If loading throws, including on cancellation, this assignment is skipped and the
            // index stays cleared and UNLOADED.
            this.cachedIndex = await LoadFromRemote(cancellationToken).ConfigureAwait(false);
        }

        public Task EnsureLoaded(CancellationToken cancellationToken = default)
        {
            // Only UNLOADED triggers a load, so a FAILED or partial load is not retried here and
            // needs an explicit Reload.
            if (State != LoadState.UNLOADED) return Task.CompletedTask;

            return Reload(cancellationToken);
        }

        public void Clear()
        {
            this.State = LoadState.UNLOADED;
            this.cachedIndex = null;
        }

        public DiaryInfo InfoFor(string id)
        {
            // TryGetInfoFor always assigns a fallback when the diary is not found, so the result
            // is never null, and the found flag is discarded.
            TryGetInfoFor(id, out var result);
            return result!;
        }

        public bool TryGetInfoFor(string id, out DiaryInfo result)
        {
            // After a failed load the cache is an empty set rather than null, so lookups reach the
            // fallback at the end of the loop instead.
            if (cachedIndex == null)
            {
                // We don’t have a suitable index to derive the version from and must return unknown
                result = FallbackInfoFor(id);
                return false;
            }

            // Only diary entries are searched, and plain occupied slots are skipped.
            foreach (var info in cachedIndex.GetLeftValues())
            {
                if (info.DiaryId == id)
                {
                    result = info;
                    return true;
                }
            }

            result = FallbackInfoFor(id);
            return false;
        }

        private DiaryInfo FallbackInfoFor(string id)
        {
            // A loaded index that lacks the id means the diary is not on the machine (MISSING).
            // Before loading or after a failure, nothing is known (UNKNOWN).
            var version = State is LoadState.PARTIALLYLOADED or LoadState.FULLYLOADED
                ? EntityVersion.MISSING
                : EntityVersion.UNKNOWN;

            // Product id 255 marks a diary without a slot. LocalToProductDatabaseSynchronization
            // then picks a free slot for it.
            return new DiaryInfo(255, id, version);
        }

        public Task Activate(string diaryId)
        {
            var diaryInfo = InfoFor(diaryId);
            // For an unknown diary this activates product 255.
            return productDatabaseService.ActivateProduct(diaryInfo.ProductId);
        }

        public byte NextFreeProductId()
        {
            if (cachedIndex == null)
                throw new InvalidOperationException("Ensure the index has been loaded before resolving the next free product id");

            // Ids of non-diary products are included too, so those slots are never handed out.
            var occupiedIds = cachedIndex
                .Select((either) => OccupiedProductSlotEqualityComparer.Instance.UnwrapId(either))
                .ToHashSet();

            // Try to find the first unoccupied product slot in 32+
            for (byte id = 32; id < 52; id++)
            {
                // Returns the lowest free id from 32 to 51. For example, with 32, 33 and 35
                // occupied the loop returns 34.
                if (!occupiedIds.Contains(id)) return id;
            }

            // When all twenty slots are taken, the client's active product for database 1 is
            // reused, or 32 if no client info or active product is known.
            return participantInfoService.ClientInfo?.ActiveProductIds.ForDatabase(DIARY_DATABASE_NUMBER) ?? 32;
        }

        public void AddFallbackFor(string diaryId)
        {
            var diaryInfo = FallbackInfoFor(diaryId);

            // Creates the set if the index was never loaded, so the fallback is recorded without a
            // load.
            cachedIndex ??= NewDiaryIndex();
            // Every fallback has product id 255 and the set compares by product id, so while one
            // fallback is present, Add ignores a fallback for another diary.
            cachedIndex.Add(Either<DiaryInfo, AnyProductSlot>.Left(diaryInfo));
        }

        public void Replace(DiaryInfo diaryInfo)
        {
            if (cachedIndex == null)
                throw new InvalidOperationException("The index is not loaded");

            // Looks the old entry up by diary id, not by product id, so the new info may carry a
            // different slot.
            var outdatedInfo = cachedIndex.FirstOrDefault((e) => e.Unwrap(info => info.DiaryId == diaryInfo.DiaryId, _ => false));
            // A diary that has no entry yet is not added here.
            if (outdatedInfo is null)
                return;

            // Removing before adding is required. If the new info keeps the same product id, the
            // set would treat it as a duplicate and ignore the Add.
            cachedIndex.Remove(outdatedInfo);
            // This Add is also ignored if another entry already occupies the new product id.
            cachedIndex.Add(Either<DiaryInfo, AnyProductSlot>.Left(diaryInfo));
        }

        /// <summary>
        /// Enumerates only diaries and yields nothing before loading.
        /// </summary>
        public IEnumerator<DiaryInfo> GetEnumerator()
            => (cachedIndex ?? Enumerable.Empty<Either<DiaryInfo, AnyProductSlot>>()).GetLeftValues().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Counts every entry, including non-diary slots, so it can be larger than the number of
        /// enumerated diaries.
        /// </summary>
        public int Count => cachedIndex?.Count ?? 0;

        public override string ToString()
        {
            // The state checks come first, so a failed load prints as "Loading failed" even though
            // its cache is an empty set.
            if (State == LoadState.UNLOADED) return "Unloaded";
            if (State == LoadState.FAILED) return "Loading failed";
            if (cachedIndex == null) return "Empty";

            return string.Join(" ", cachedIndex);
        }

        private async Task<HashSet<Either<DiaryInfo, AnyProductSlot>>> LoadFromRemote(
            CancellationToken cancellationToken = default
        )
        {
            var diaryIndex = NewDiaryIndex();
            // Both the index read and the section lookup use id 32.
            byte databaseId = 32;

            IDatabaseIndex databaseIndex;
            try
            {
                // Wrapped in the policy, so these exception types reach the handler below only
                // after the policy has given up.
                databaseIndex = await ExecuteWithPolicy(
                    (ct) => productDatabaseService.ReadIndex(databaseId, ct),
                    cancellationToken
                ).ConfigureAwait(false);
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception e) when (e is CommunicationException or RejectException or TimeoutException)
            {
                logger.LogWarning("An error occured while loading the diary index from the remote: {message}", e.Message);
                // An empty but non-null set is returned and stored, so lookups then answer UNKNOWN
                // through the fallback.
                this.State = LoadState.FAILED;
                return diaryIndex;
            }

            IDatabaseInfo database;
            try
            {
                // Reaching this point means the remote answered, so state is set to FULLYLOADED
                // whether or not the section is found.
                database = databaseIndex.InfoFor(databaseId);
            }
            catch (KeyNotFoundException)
            {
                // The database doesn’t contain an IOM section, so there are no diaries
                this.State = LoadState.FULLYLOADED;
                // An empty index with a FULLYLOADED state makes every lookup answer MISSING.
                return diaryIndex;
            }

            // Set before the products are read so that an error in LoadProduct can lower it to
            // PARTIALLYLOADED. Nothing raises it back afterwards.
            this.State = LoadState.FULLYLOADED;

            foreach (var productInfo in database.Products)
            {
                // Products are read one after another, each with up to two policy-wrapped calls.
                var diaryInfo = await LoadProduct(productInfo, cancellationToken).ConfigureAwait(false);
                if (diaryInfo != null)
                {
                    diaryIndex.Add(diaryInfo);
                }
            }

            return diaryIndex;
        }

        private async Task<Either<DiaryInfo, AnyProductSlot>?> LoadProduct(
            IProductInfo productInfo, CancellationToken cancellationToken
        )
        {
            // Skip empty product slots
            if (productInfo.PropertyCount == 0) return null;

            // Declared outside the try so the error handler knows whether the id was already read.
            string? diaryId = null;
            try
            {
                diaryId = await Get<DiaryObjectIdProperty, string?>(productInfo, cancellationToken)
                    .ConfigureAwait(false);
                // Gracefully ignore products that aren’t diaries
                if (string.IsNullOrEmpty(diaryId))
                {
                    // A product with properties but no diary id still marks its slot as occupied.
                    return Either<DiaryInfo, AnyProductSlot>.Right(new(productInfo.Id));
                }

                // Read only after a diary id was found, so non-diary products cost one call.
                var diaryRevision = await Get<VersionProperty, DiaryVersion>(productInfo, cancellationToken)
                    .ConfigureAwait(false);

                var entityVersion = diaryRevision.ToEntityVersion();

                return Either<DiaryInfo, AnyProductSlot>.Left(new DiaryInfo(productInfo.Id, diaryId, entityVersion));
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception e) when (
                e is CommunicationException or RejectException or TimeoutException)
            {
                // One failed product marks the whole load as partial, but the rest of the products
                // are still read.
                this.State = LoadState.PARTIALLYLOADED;

                // The id was read but the version was not, so the diary is kept with an UNKNOWN
                // version.
                if (diaryId != null)
                {
                    return Either<DiaryInfo, AnyProductSlot>.Left(
                        new DiaryInfo(productInfo.Id, diaryId, EntityVersion.UNKNOWN)
                    );
                }

                // The id could not be read, so the slot is still reserved to keep
                // NextFreeProductId from reusing it.
                return Either<DiaryInfo, AnyProductSlot>.Right(new(productInfo.Id));
            }
        }

        /// <summary>
        /// Gets a property from a product and applies the given decoder
        /// </summary>
        private Task<T> Get<TProperty, T>(IProductInfo productInfo, CancellationToken cancellationToken)
            where TProperty : IPropertyDecoder<T>, new()
            => ExecuteWithPolicy(
                (ct) => productDatabaseService.GetProductProperty(productInfo.Id, new TProperty(), ct),
                cancellationToken
            );

        /// <summary>
        /// Each remote call gets a fresh policy context that carries this logger. The caller's
        /// token is passed through to the action.
        /// </summary>
        private Task<T> ExecuteWithPolicy<T>(Func<CancellationToken, Task<T>> action, CancellationToken cancellationToken = default)
        {
            var context = new Context();
            context.SetLogger(logger);
            return policy.ExecuteAsync((_, ct) => action(ct), context, cancellationToken);
        }

        /// <summary>
        /// Uses the product-id comparer, which makes the set hold at most one entry per product
        /// slot.
        /// </summary>
        private static HashSet<Either<DiaryInfo, AnyProductSlot>> NewDiaryIndex()
            => new(OccupiedProductSlotEqualityComparer.Instance);
    }
}
