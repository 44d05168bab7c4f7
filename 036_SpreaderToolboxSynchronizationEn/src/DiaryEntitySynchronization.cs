/*
 * Synchronizes diaries grouped by machine number. Perform reloads the shared diary index, picks a
 * Polly policy from the context mode and builds one sub-context per machine and per diary. It then
 * opens a synchronization flow for each machine and runs every diary through a plan chosen from
 * its revision info. Failures of single diaries are logged and collected, the machine's finishing
 * step still runs, and the collected exceptions are thrown together as one AggregateException.
 * Subclasses decide which machines and diaries take part, how a diary gets activated and how a
 * failed diary is handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.IoM.ProductDatabase;
using Selviria.IoM.ProductDatabase.ObjectModel;
using Selviria.IoM.ProductDatabase.Protocol;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Data;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Registry;
using SpreaderToolbox.API.Extensions;
using SpreaderToolbox.ProductDatabase.Mappings.Properties;
using SpreaderToolbox.ProductDatabase.Models;
using SpreaderToolbox.Synchronization.Entities.Diaries.Models;
using SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Processing;

namespace SpreaderToolbox.Synchronization.Entities.Diaries
{
    public abstract class DiaryEntitySynchronization : IDiaryEntitySynchronization
    {
        private readonly IActiveDiaryRepository activeDiaryRepository;
        private readonly IRevisionInfoResolver revisionInfoResolver;
        private readonly ISynchronizationStrategy synchronizationStrategy;
        private readonly ISynchronizationFlowFactory synchronizationFlowFactory;
        private readonly IReadOnlyPolicyRegistry<string> policies;
        private readonly IProductDatabaseService productDatabaseService;
        /// <summary>
        /// Shared index of product database diary entries: reloaded before each run, given fallback
        /// entries by ResolveActiveDiary and read for the product id in UpdateMachineTimestamp.
        /// </summary>
        private readonly IDiaryIndex diaryIndex;

        protected IEntityRepository<Diary> DiaryRepository { get; }

        protected ILogger Logger { get; }

        protected DiaryEntitySynchronization(
            IDiaryIndex diaryIndex,
            IActiveDiaryRepository activeDiaryRepository,
            IRevisionInfoResolver revisionInfoResolver,
            ISynchronizationStrategy synchronizationStrategy,
            ISynchronizationFlowFactory synchronizationFlowFactory,
            IReadOnlyPolicyRegistry<string> policies,
            IProductDatabaseService productDatabaseService,
            IEntityRepository<Diary> diaryRepository,
            ILoggerFactory logger)
        {
            this.diaryIndex = diaryIndex;
            this.activeDiaryRepository = activeDiaryRepository;
            this.revisionInfoResolver = revisionInfoResolver;
            this.synchronizationStrategy = synchronizationStrategy;
            this.synchronizationFlowFactory = synchronizationFlowFactory;
            this.policies = policies;
            this.productDatabaseService = productDatabaseService;
            this.DiaryRepository = diaryRepository;
            // The category is the fixed name "Sync" for every subclass, not the concrete type
            // name.
            this.Logger = logger.CreateLogger("Sync");
        }

        /// <summary>
        /// Each machine returned here becomes a group only if at least one diary id remains for it
        /// after filtering in PrepareSynchronizationProcess.
        /// </summary>
        [ItemNotNull]
        protected abstract Task<IReadOnlyList<MachineNumber>> MachineNumbersToSynchronize(
            CancellationToken cancellationToken = default);

        /// <summary>
        /// The returned list is copied before use, so implementations may return a read-only or
        /// shared list.
        /// </summary>
        [ItemNotNull]
        protected abstract Task<IReadOnlyList<string>> DiaryIdsToSynchronize(
            MachineNumber machineNumber,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Context option that narrows a run to one diary; a value that is not a string is treated
        /// as if the option were absent.
        /// </summary>
        private const string SPECIFIC_DIARY_OPTION = "specific_diary_id";

        public event EventHandler<DiarySynchronizationEventArgs>? DiarySynchronized;

        /// <summary>
        /// Called once per machine during preparation, so the debug message repeats for each
        /// machine number.
        /// </summary>
        private string? GetSpecificDiaryId(IMutableContext context)
        {
            string? id;
            if (context.Options.ContainsKey(SPECIFIC_DIARY_OPTION)
                && (id = context.Options[SPECIFIC_DIARY_OPTION] as string) != null)
            {
                Logger.LogDebug("will only synchronize the diary {diaryId} because the option {option} was set in the context.", id, SPECIFIC_DIARY_OPTION);
                return id;
            }

            return null;
        }

        /// <summary>
        /// Example: machine A lists d1 and d2 and has active diary d3, so it gets d1, d2 and d3.
        /// With the option set to d2, A gets only d2, and a machine B that does not list d2 gets an
        /// empty list and no group at all.
        /// </summary>
        private async Task<IReadOnlyList<MachineProfileSynchronizationGroup>> PrepareSynchronizationProcess(IMutableContext context,
         CancellationToken cancellationToken)
        {
            List<MachineProfileSynchronizationGroup> result = new List<MachineProfileSynchronizationGroup>();
            IReadOnlyList<MachineNumber> machineNumbers = await MachineNumbersToSynchronize(cancellationToken).ConfigureAwait(false);
            foreach (MachineNumber machineNumber in machineNumbers)
            {
                List<DiarySynchronizationGroup> diarySynchronizationGroups = new List<DiarySynchronizationGroup>();

                // intentionally make a copy so that we can edit the list
                List<string> diaryIds = (await DiaryIdsToSynchronize(machineNumber, cancellationToken).ConfigureAwait(false)).ToList();
                string? specificDiaryId = GetSpecificDiaryId(context);
                // A whitespace-only option value counts as unset, so the normal path runs.
                if (string.IsNullOrWhiteSpace(specificDiaryId))
                {
                    // The active diary is only added without the specific-diary option. Resolving
                    // it may add a fallback entry to the diary index.
                    ActiveDiaryState? activeDiary = await ResolveActiveDiary(machineNumber, cancellationToken).ConfigureAwait(false);
                    if (activeDiary != null && !diaryIds.Contains(activeDiary.DiaryId))
                    {
                        diaryIds.Add(activeDiary.DiaryId);
                    }
                }
                else
                {
                    // only add the specific diary if it belongs to this machine number, ignore otherwise
                    bool specificDiaryBelongsToThisMachineNumber = diaryIds.Contains(specificDiaryId!);
                    // The membership check runs before this Clear, because after it the list is
                    // always empty.
                    diaryIds.Clear();
                    if (specificDiaryBelongsToThisMachineNumber)
                    {
                        diaryIds.Add(specificDiaryId!);
                    }
                }

                // Machines left without diaries get no sub-context, so no flow is created for
                // them.
                if (diaryIds.Count > 0)
                {
                    IMutableContext machineSubContext = context.CreateSubContext($"machine {machineNumber}");
                    foreach (string diaryId in diaryIds)
                    {
                        IMutableContext diarySubContext = machineSubContext.CreateSubContext("Diary " + diaryId);
                        // Each diary context carries its machine number under "machine_number" for
                        // code that only sees that context.
                        diarySubContext.Options["machine_number"] = machineNumber;
                        diarySynchronizationGroups.Add(new DiarySynchronizationGroup(diarySubContext, diaryId));
                    }

                    result.Add(
                        new MachineProfileSynchronizationGroup(machineNumber, machineSubContext, diarySynchronizationGroups));
                }
            }

            return result;
        }

        public async Task Perform(IMutableContext context, CancellationToken cancellationToken = default)
        {
            // Runs before any group is prepared, so later index lookups and fallback entries act
            // on the reloaded index.
            await BeforeSynchronizationProcess(context, cancellationToken).ConfigureAwait(false);
            // Resolved once per run; every machine's flow receives the same policy.
            IAsyncPolicy policy = ResolvePolicy(context);

            IReadOnlyList<MachineProfileSynchronizationGroup> groups = await PrepareSynchronizationProcess(context, cancellationToken).ConfigureAwait(false);
            foreach (MachineProfileSynchronizationGroup synchronizationGroup in groups)
            {
                // Virtual; the default uses the machine profile for the machine number as the
                // content group.
                var contentGroup = await ContentGroupForMachineNumber(synchronizationGroup.MachineNumber).ConfigureAwait(false);
                // The flow is disposed after each machine, and machines are processed one after
                // another.
                using (ISynchronizationFlow flow = await synchronizationFlowFactory.Create(synchronizationGroup.Context, contentGroup, policy).ConfigureAwait(false))
                {
                    await flow.Execute((f, ct) => Perform(f, synchronizationGroup.MachineNumber, synchronizationGroup.DiarySynchronizationGroups, ct), cancellationToken).ConfigureAwait(false);
                }
            }
        }

        protected virtual Task<Identifiable> ContentGroupForMachineNumber(MachineNumber machineNumber) => Task.FromResult<Identifiable>(ContentGroup.GetMachineProfile(machineNumber));

        /// <summary>
        /// Diaries are processed one at a time. A failing diary does not stop the others: its
        /// exception is collected and the loop moves on. FinishPerform runs even when some diaries
        /// failed. An OperationCanceledException thrown inside the diary loop is collected like any
        /// other error, so only a cancellation outside that loop, such as in FinishPerform, is just
        /// logged. Even then, already collected exceptions are still thrown.
        /// </summary>
        private async Task Perform(ISynchronizationFlow flow, MachineNumber machineNumber, IReadOnlyList<DiarySynchronizationGroup> diarySynchronizationGroups, CancellationToken cancellationToken = default)
        {
            Logger.LogDebug("Synchronizing for machine {machineNumber}", machineNumber);
            List<Exception> exceptions = new List<Exception>();
            try
            {
                // These checks avoid building the joined id list and the index text when the level
                // is off.
                if (Logger.IsEnabled(LogLevel.Debug))
                {
                    Logger.LogDebug("Going to synchronize {count} diaries: {entries}", diarySynchronizationGroups.Count, string.Join(", ", diarySynchronizationGroups.Select(g => g.DiaryId)));
                    Logger.LogDebug("Product database diary index contains {count} entries: {entries}", diaryIndex.Count, diaryIndex.ToString());
                }

                if (Logger.IsEnabled(LogLevel.Trace))
                {
                    IEnumerable<string> options = flow.Context.Options.Select(o => string.Format("{0}={1}", o.Key, o.Value));
                    string optionsAsString = "[" + string.Join("; ", options) + "]";
                    Logger.LogTrace("ContextOptions: {options}", optionsAsString);
                }

                // Order follows the groups built during preparation, with the active diary last
                // when it was appended.
                foreach (DiarySynchronizationGroup diarySynchronizationGroup in diarySynchronizationGroups)
                {
                    var diaryId = diarySynchronizationGroup.DiaryId;
                    try
                    {
                        Logger.LogDebug("Synchronizing diary {diaryId} with machine number {machineNumber}", diaryId, machineNumber);
                        await Perform(flow, diarySynchronizationGroup.Context, diaryId, cancellationToken).ConfigureAwait(false);
                        Logger.LogDebug("Completely synchronized diary {diaryId}", diaryId);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogWarning("Synchronization for diary {diaryId} failed with message {msg}. Will retry with the next synchronization attempt and ignore this diary this time", diaryId, ex.CompleteMessage());
                        exceptions.Add(ex);
                    }
                }

                // Reached only if the loop finished without a cancellation escaping it. Earlier
                // diary failures do not skip it.
                await FinishPerform(flow, machineNumber, cancellationToken).ConfigureAwait(false);
            } catch (OperationCanceledException)
            {
                // Cancellation is not added to the exceptions, so a cancelled machine with no
                // earlier diary failures ends without throwing.
                Logger.LogDebug("entity synchronization canceled");
            }
            catch (Exception ex)
            {
                Logger.LogWarning("An error occured while synchronizing for machine {machineNumber}: {msg}", machineNumber, ex.CompleteMessage());
                exceptions.Add(ex);
            }

            // All failures of one machine, per diary and general, are thrown together as a single
            // exception.
            if (exceptions.Any())
            {
                throw new AggregateException(exceptions);
            }
        }

        /// <summary>
        /// Initial mode uses the policy registered as "SYNCHRONIZATION_INITIAL"; every other mode
        /// uses "SYNCHRONIZATION_UPDATING".
        /// </summary>
        private IAsyncPolicy ResolvePolicy(IMutableContext context) => policies.Get<IAsyncPolicy>(context.Mode == SynchronizationModeRequest.Initial ? "SYNCHRONIZATION_INITIAL" : "SYNCHRONIZATION_UPDATING");

        /// <summary>
        /// The plan is chosen from the diary's revision info. On failure, the context is marked
        /// failed and HandleDiarySyncFailed runs before the exception is rethrown to the caller's
        /// loop. AfterDiarySynchronized and the DiarySynchronized event happen only on success.
        /// </summary>
        private async Task Perform(ISynchronizationFlow flow, IMutableContext context, string diaryId, CancellationToken cancellationToken)
        {
            RevisionInfo revisionInfo = await revisionInfoResolver.Resolve(diaryId, cancellationToken).ConfigureAwait(false);
            ISynchronizationPlan plan = synchronizationStrategy.Resolve(revisionInfo);
            Logger.LogInformation(plan.ToString());

            try
            {
                await plan.Perform(context, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                context.Failed(ex);
                await HandleDiarySyncFailed(flow, diaryId, revisionInfo, ex).ConfigureAwait(false);
                throw;
            }
            finally
            {
                // Runs on both paths, so a failed context gets Complete after Failed.
                context.Complete();
            }
            
            // Runs only after the plan succeeded, after the context has been completed.
            await AfterDiarySynchronized(diaryId, revisionInfo, context).ConfigureAwait(false);

            RaiseDiarySynchronized(diaryId, revisionInfo, plan, context);
        }

        /// <summary>
        /// UNSPECIFIED_HIGHEST is what ToEntityVersion yields for a diary version of 0. Errors
        /// while writing the timestamp are logged and swallowed, so the diary still counts as
        /// synchronized and the event is raised.
        /// </summary>
        protected virtual async Task AfterDiarySynchronized(string diaryId, RevisionInfo info, IContext context)
        {
            // if rightVersion is unspecified, this has to be a machine diary - which was not changed at all
            if (info.RightVersion == EntityVersion.UNSPECIFIED_HIGHEST)
            {
                Logger.LogDebug("Right version (machine) is 0. We have to update the timestamp.");
                try
                {
                    await UpdateMachineTimestamp(diaryId).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "exception during product transfer");
                }
            }
        }

        /// <summary>
        /// Loads the diary, encodes its version with VersionProperty and writes a product with that
        /// single property, status SynchronizationAvailable, under the product id taken from the
        /// diary index. A missing diary only logs a warning.
        /// </summary>
        private async Task UpdateMachineTimestamp(string diaryId)
        {
            var diary = await DiaryRepository.GetById(diaryId).ConfigureAwait(false);
            if (diary == null)
            {
                Logger.LogWarning("cannot set timestamp because diary with id {diaryId} could not be found", diaryId);
                return;
            }

            VersionProperty versionProperty = new VersionProperty();
            // Relies on the index holding an entry for the diary.
            DiaryInfo diaryInfo = diaryIndex.InfoFor(diaryId);

            byte productId = diaryInfo.ProductId;
            ReadOnlyMemory<byte> version = versionProperty.Encode(diary);

            Logger.LogDebug("setting timestamp of diary {diaryId} to version {version} from product with id {productId}", diaryId, diary.diaryVersion, productId);

            IProduct product = productDatabaseService.CreateProductBuilder(productId, ProductStatus.SynchronizationAvailable)
                .AddProperty(versionProperty.ProductPropertyKey.Key, version)
                .Build();
            await productDatabaseService.SetProduct(product).ConfigureAwait(false);
        }

        /// <summary>
        /// Resolves the <see cref="ActiveDiaryState"/> for a <see cref="MachineNumber"/>. The product database must have been synchronized at least once for this approach to work.
        /// Fills up the data for the <see cref="DiaryIndex"/>
        /// </summary>
        /// <param name="machineNumber">the machine number</param>
        /// <param name="cancellationToken">a cancellationToken</param>
        /// <returns>the diary or null, if the active diary could not be found</returns>
        protected virtual async Task<ActiveDiaryState?> ResolveActiveDiary(MachineNumber machineNumber,
            CancellationToken cancellationToken)
        {
            // When there is no active diary, null is returned and the index is not touched.
            ActiveDiaryState? activeDiary = await activeDiaryRepository.ForMachine(machineNumber, cancellationToken).ConfigureAwait(false);
            if (activeDiary == null)
            {
                return activeDiary;
            }

            // Adding a fallback lets later index lookups for the active diary find an entry even
            // before the product database knows it.
            if (!diaryIndex.TryGetInfoFor(activeDiary.DiaryId, out _))
            {
                // Our product database is not (yet) up-to-date (= newly added or not synchronized diary)
                diaryIndex.AddFallbackFor(activeDiary.DiaryId);
            }

            return activeDiary;
        }

        /// <summary>
        /// Handlers run synchronously on the synchronizing thread, before the next diary starts.
        /// </summary>
        private void RaiseDiarySynchronized(string diaryId, RevisionInfo revisionInfo, ISynchronizationPlan plan, IContext context)
        {
            this.DiarySynchronized?.Invoke(this, new DiarySynchronizationEventArgs(diaryId, revisionInfo, plan, context));
        }

        /// <summary>
        /// Called from FinishPerform with the active diary as resolved at that point, only when
        /// activation is not turned off in the flow context.
        /// </summary>
        protected abstract Task
            EnsureDiaryActivated([NotNull] ActiveDiaryState activeDiary, MachineNumber machineNumber, IContext context, CancellationToken cancellationToken = default);

        /// <summary>
        /// The active diary is resolved again after all diaries ran, so it may differ from the one
        /// seen during preparation.
        /// </summary>
        protected virtual async Task FinishPerform(ISynchronizationFlow flow, MachineNumber machineNumber, CancellationToken cancellationToken = default)
        {
            ActiveDiaryState? activeDiary = await ResolveActiveDiary(machineNumber, cancellationToken).ConfigureAwait(false);
            if (activeDiary != null && ShouldActivateDiary(flow.Context))
            {
                await EnsureDiaryActivated(activeDiary, machineNumber, flow.Context, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Activation is on by default: only a bool false under "activate_diary" turns it off, and
        /// a missing or non-bool value yields true.
        /// </summary>
        private static bool ShouldActivateDiary(IContext context)
        {
            const string activateDiaryOption = "activate_diary";
            if (context.Options.TryGetValue(activateDiaryOption, out object? optionValue) && optionValue is bool activateDiary)
            {
                return activateDiary;
            }

            return true;
        }

        /// <summary>
        /// Virtual hook run once at the start of Perform. The base behavior reloads the diary
        /// index, so overrides that skip the base call leave the index unreloaded.
        /// </summary>
        protected virtual async Task BeforeSynchronizationProcess(IContext context,
            CancellationToken cancellationToken)
        {
            await diaryIndex.Reload(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Called when the synchronization of a diary failed.
        /// There should be no assumptions made about when this method is called.
        /// </summary>
        protected abstract Task HandleDiarySyncFailed(ISynchronizationFlow flow, string diaryId,
            RevisionInfo revisionInfo,
            Exception exception);
    }
}
