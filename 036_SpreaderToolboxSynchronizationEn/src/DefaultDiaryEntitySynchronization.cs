using Selviria.IoM.ProductDatabase;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.Data;
using Microsoft.Extensions.Logging;
using Polly.Registry;
using SpreaderToolbox.Synchronization.Entities.Diaries.ProductDatabase;
using SpreaderToolbox.Synchronization.Models;
using SpreaderToolbox.Synchronization.Processing;

namespace SpreaderToolbox.Synchronization.Entities.Diaries;

/// <summary>
/// The diary synchronization of the app: every machine with a local machine profile, and the local
/// diaries of each. A machine's run is kept under its machine profile's content group, and the
/// machine's active diary is activated in its product database afterwards.
/// </summary>
public sealed class DefaultDiaryEntitySynchronization : DiaryEntitySynchronization
{
    private readonly IReadOnlyRepository<MachineProfile> machineProfiles;
    private readonly IDiaryIndex diaryIndex;

    public DefaultDiaryEntitySynchronization(
        IReadOnlyRepository<MachineProfile> machineProfiles,
        IDiaryIndex diaryIndex,
        IActiveDiaryRepository activeDiaryRepository,
        IRevisionInfoResolver revisionInfoResolver,
        ISynchronizationStrategy synchronizationStrategy,
        ISynchronizationFlowFactory synchronizationFlowFactory,
        IReadOnlyPolicyRegistry<string> policies,
        IProductDatabaseService productDatabaseService,
        IEntityRepository<Diary> diaryRepository,
        ILoggerFactory logger)
        : base(diaryIndex, activeDiaryRepository, revisionInfoResolver, synchronizationStrategy,
            synchronizationFlowFactory, policies, productDatabaseService, diaryRepository, logger)
    {
        this.machineProfiles = machineProfiles;
        this.diaryIndex = diaryIndex;
    }

    /// <summary>
    /// Profiles without a valid serial number name no machine and are skipped; two profiles of one
    /// machine give it once.
    /// </summary>
    protected override async Task<IReadOnlyList<MachineNumber>> MachineNumbersToSynchronize(CancellationToken cancellationToken = default)
        => (await ProfilesByMachineNumber().ConfigureAwait(false)).Keys.ToList();

    protected override async Task<IReadOnlyList<string>> DiaryIdsToSynchronize(MachineNumber machineNumber, CancellationToken cancellationToken = default)
        => (await DiaryRepository.ForMachine(machineNumber, cancellationToken).ConfigureAwait(false)).Select(diary => diary.id).ToList();

    protected override async Task<Identifiable> ContentGroupForMachineNumber(MachineNumber machineNumber)
        => ContentGroup.GetMachineProfile((await ProfilesByMachineNumber().ConfigureAwait(false))[machineNumber].id);

    /// <summary>
    /// Only a diary the product database holds has a product to activate; a fallback entry has none.
    /// </summary>
    protected override async Task EnsureDiaryActivated(ActiveDiaryState activeDiary, MachineNumber machineNumber, IContext context, CancellationToken cancellationToken = default)
    {
        if (diaryIndex.TryGetInfoFor(activeDiary.DiaryId, out var info) && info.ProductId != DiaryInfo.NO_PRODUCTID)
        {
            Logger.LogDebug("activating diary {diaryId} of machine {machineNumber}", activeDiary.DiaryId, machineNumber);
            await diaryIndex.Activate(activeDiary.DiaryId).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The diary is tried again with the next synchronization.
    /// </summary>
    protected override Task HandleDiarySyncFailed(ISynchronizationFlow flow, string diaryId, RevisionInfo revisionInfo, Exception exception)
    {
        Logger.LogWarning(exception, "synchronizing diary {diaryId} ({revision}) failed", diaryId, revisionInfo.ToString(RevisionInfoFormat.COMPACT));
        return Task.CompletedTask;
    }

    private async Task<Dictionary<MachineNumber, MachineProfile>> ProfilesByMachineNumber()
        => (await machineProfiles.GetAll().ConfigureAwait(false))
            .Where(profile => MachineNumber.IsValid(profile.spreader?.serialNumber))
            .GroupBy(profile => new MachineNumber(profile.spreader.serialNumber))
            .ToDictionary(group => group.Key, group => group.First());
}
